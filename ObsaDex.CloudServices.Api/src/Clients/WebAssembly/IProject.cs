/*
 * Models projects in stages. IProjectFactory yields an INewProject, an IUnfetchedProject for a
 * given ID, or a set of unfetched projects from an OData query. An unfetched project holds an ID,
 * name, owner and file data, and FetchAsync turns it into an IFetchedProject. A new project
 * becomes one through CreateAsync. A fetched project adds read-only server-side fields, and it can
 * update, retitle, delete, refresh, or duplicate itself into a fresh INewProject.
 */
namespace ObsaDex.CloudServices.Api.Clients.WebAssembly {

   using System;
   using System.Threading.Tasks;

   public interface IFetchedProject {

      string ProjectId { get; }

      string ProjectName { get; set; }

      string ProjectOwner { get; set; }

      string ProjectFileId { get; }

      DateTime DateCreated { get; }

      DateTime DateModified { get; }

      string ProjectUri { get; }

      Object ProjectFileData { get; set; }

      string Thumbnail { get; }

      string OutputId { get; }

      string ServerUrl { get; }

      PublishState PublishState { get; }

      /// <summary>
      /// The ETagOption argument chooses between rejecting the update if the project has changed
      /// and always updating.
      /// </summary>
      Task UpdateAsync( 
         ETagOption etagOption 
      );

      Task SetTitleAsync( 
         string newTitle 
      );

      Task DeleteAsync();

      Task RefreshAsync();

      /// <summary>
      /// Duplicating takes a transfer server URL and returns an uncreated INewProject, which still
      /// needs CreateAsync.
      /// </summary>
      INewProject Duplicate( 
         string transferServerUrl
      );
   }

   public interface INewProject {

      Apis.WebAssembly.ProjectCreationParameters ProjectCreationParameters { get; set; }

      Task<IFetchedProject> CreateAsync();
   }

   public interface IProjectFactory {

      INewProject New();

      IUnfetchedProject Existing( string projectId );

      Task<System.Collections.Generic.IEnumerable<IUnfetchedProject>> QueryAsync( string projectOdataQuery );
   }

   public interface IUnfetchedProject {

      string ProjectId { get; }

      string ProjectName { get; set; }

      string ProjectOwner { get; set; }

      Object ProjectFileData { get; set; }

      /// <summary>
      /// Unlike IFetchedProject.UpdateAsync, this update takes no ETagOption.
      /// </summary>
      Task ForceUpdateAsync();

      Task DeleteAsync();

      Task<IFetchedProject> FetchAsync();

      Task SetTitleAsync( 
         string newTitle 
      );
   }

   /// <summary>
   /// These values are the choices passed to IFetchedProject.UpdateAsync.
   /// </summary>
   public enum ETagOption {
      RejectIfChanged,
      AlwaysUpdate,
   }

   public enum PublishState {
      Unpublished,
      Published,
      Modified,
   }
}
