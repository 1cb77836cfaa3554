/*
 * Checks that AccessTokenErrorResponse.Parse maps the error and error_detail strings of a token
 * endpoint's JSON reply to enum values, and keeps the raw strings beside them. It also checks that
 * an unknown string, or a success body with no error, gives NotSet.
 */
using ObsaDex.CloudServices.Api.OAuth;
using Xunit;

namespace ObsaDex.Tests
{
    public class AccessTokenErrorResponseTests
    {
        [Theory]
        [InlineData("invalid_request", AccessTokenError.InvalidRequest)]
        [InlineData("invalid_client", AccessTokenError.InvalidClient)]
        [InlineData("invalid_grant", AccessTokenError.InvalidGrant)]
        [InlineData("unsupported_grant_type", AccessTokenError.NotSet)]
        public void ParseMapsEachErrorString(string raw, AccessTokenError expected)
        {
            var parsed = AccessTokenErrorResponse.Parse("{\"error\":\"" + raw + "\"}");

            Assert.Equal(expected, parsed.Error);
            Assert.Equal(raw, parsed.ErrorRaw);
            Assert.Equal(AccessTokenErrorDetail.NotSet, parsed.ErrorDetail);
        }

        [Theory]
        [InlineData("invalid_scope", AccessTokenErrorDetail.InvalidScope)]
        [InlineData("invalid_user_credentials", AccessTokenErrorDetail.InvalidCredentials)]
        [InlineData("something_else", AccessTokenErrorDetail.NotSet)]
        public void ParseMapsEachDetailString(string raw, AccessTokenErrorDetail expected)
        {
            var parsed = AccessTokenErrorResponse.Parse("{\"error\":\"invalid_request\",\"error_detail\":\"" + raw + "\"}");

            Assert.Equal(expected, parsed.ErrorDetail);
            Assert.Equal(raw, parsed.ErrorDetailRaw);
        }

        [Fact]
        public void ParseOfATokenBodyHasNoError()
        {
            // A successful token reply has no error member, and Parse still returns a response,
            // with Error left at NotSet.
            var parsed = AccessTokenErrorResponse.Parse("{\"access_token\":\"abc\",\"expires_in\":3600}");

            Assert.Equal(AccessTokenError.NotSet, parsed.Error);
        }
    }
}
