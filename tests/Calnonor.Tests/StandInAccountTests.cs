/*
 * Checks DocabOperator.GetBucketData against the server with one reused setting: the matching
 * password returns a bucket named after the user ID, and the changed password must fail with
 * SignatureDoesNotMatch.
 */
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Net;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// アカウント確認(GET /?docab)を、ライブラリの署名でスタンドインサーバへ送る
    /// </summary>
    public class StandInAccountTests
    {
        [Fact]
        public void BucketIsReturnedForTheRightPasswordOnly()
        {
            var setting = new ConfigSettingItem();
            setting.BasicItem.UserId = "user01";
            setting.BasicItem.Password = "pass01";
            var result = DocabOperator.GetInstance().GetBucketData(setting);
            Assert.True(result.IsSuccess, result.ErrorData?.ErrorMessage);
            Assert.Equal("user01", result.BucketData.Name);

            // Only the password changes between the two calls, so the second failure can come only
            // from the request signature.
            setting.BasicItem.Password = "wrong";
            result = DocabOperator.GetInstance().GetBucketData(setting);
            Assert.False(result.IsSuccess);
            Assert.Equal(DocabErrorCase.SignatureDoesNotMatch, result.ErrorData.ErrorCase);
        }
    }
}
