using WpfApp1;
using Xunit;

namespace WpfApp1.Tests
{
    public class PersianToEnglishTests
    {
        [Fact]
        public void ConvertToFinglish_TransliteratesTitleKeepingSpacesAndDigits()
        {
            // ك is the Arabic form of ک; ۳ is a Persian digit.
            Assert.Equal("shrkt khdmat3", PersianToEnglish.ConvertToFinglish("شركت خدمات۳"));
        }
    }
}
