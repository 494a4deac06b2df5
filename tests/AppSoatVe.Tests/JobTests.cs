using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// One test per job of the app, on the phone as a user uses it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Login_AsTrainStaff_OpensTheDataLoad()
        {
            using var phone = new Phone();
            var screen = phone.LoginAs();
            Assert.Contains("[menu]", screen);
        }

        [Fact]
        public void Relaunch_RestoresTheSession()
        {
            using var phone = new Phone();
            phone.LoginAs();
            var screen = phone.Relaunch();
            System.Console.WriteLine(screen);
            Assert.Contains("Nhập mác tàu", phone.Until("Nhập mác tàu"));
        }
    }
}
