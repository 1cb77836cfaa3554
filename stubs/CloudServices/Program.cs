// Stand-in cloud (stands in for the ObsaDex cloud services): start it with
//   dotnet run --project stubs/CloudServices -- --urls http://127.0.0.1:5080
CloudServices.CloudApp.Build(args).Run();
