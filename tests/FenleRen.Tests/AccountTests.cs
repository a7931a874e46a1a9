using System;
using System.Threading.Tasks;
using FenleRen.Services;
using Xamarin.Essentials;
using Xunit;

namespace FenleRen.Tests
{
    [Collection("server")]
    public class AccountTests
    {
        internal static async Task<(Guid id, string uniqueId)> RegisterUser(string password)
        {
            var id = Guid.NewGuid();
            var uniqueId = "user" + id.ToString("N").Substring(0, 8);
            Assert.True(await APIService.Register(id, "Ada", uniqueId, "ada@example.org", password, "user", 30, "Female", "Austin", "placeholder", "TX",
                "I like long walks, board games and going to concerts with new people around town.",
                "Comedy", "Drama", "Fiction", "Jazz", "Tennis", "Engineer", "Chess", "Hiking", "Calm", "Single", "Deep",
                "", "Your first pet?", "Rex", "Your first city?", "Paris", 1, DateTime.Now.ToString()));
            return (id, uniqueId);
        }

        [Fact]
        public async Task Login_succeeds_with_the_registered_password_only()
        {
            var (id, uniqueId) = await RegisterUser("s3cret!");

            Preferences.Remove("user_id");
            Preferences.Remove("access_token");
            Assert.False(await APIService.Login(uniqueId, "wrong-password"));
            Assert.False(Preferences.ContainsKey("access_token"));

            Assert.True(await APIService.Login(uniqueId, "s3cret!"));
            Assert.Equal(id.ToString(), Preferences.Get("user_id", string.Empty));
            Assert.False(string.IsNullOrEmpty(Preferences.Get("access_token", string.Empty)));
            Assert.Equal("Austin", Preferences.Get("user_City", string.Empty));
            Assert.Equal("true", await APIService.CheckProfileStatusActive(id));
        }

        [Fact]
        public async Task CheckUniqID_reports_taken_ids()
        {
            var (_, uniqueId) = await RegisterUser("pw");

            Assert.True(await APIService.CheckUniqID(uniqueId));
            Assert.False(await APIService.CheckUniqID("free" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public async Task Calls_without_a_valid_token_are_refused()
        {
            var (id, _) = await RegisterUser("pw");

            Preferences.Set("access_token", "not-a-token");
            Assert.Equal("login again", await APIService.CheckProfileStatusActive(id));
            Assert.Equal("Login again", Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty));
        }
    }
}
