using CalmeTo.Behaviors;
using Xamarin.Forms;
using Xunit;

namespace CalmeTo.Tests
{
    public class ValidatorBehaviorTests
    {
        static Color ColorFor(Behavior<Entry> behavior, string text)
        {
            var entry = new Entry();
            entry.Behaviors.Add(behavior);
            entry.Text = text;
            return entry.TextColor;
        }

        [Fact]
        public void InvalidEntriesShowRed()
        {
            Assert.Equal(Color.Default, ColorFor(new PasswordValidationBehavior(), "Basket2024"));
            Assert.Equal(Color.Red, ColorFor(new PasswordValidationBehavior(), "Short1"));
            Assert.Equal(Color.Red, ColorFor(new PasswordValidationBehavior(), "nouppercase1"));
            Assert.Equal(Color.Red, ColorFor(new PasswordValidationBehavior(), "MuchTooLongPassword1"));
            Assert.Equal(Color.Default, ColorFor(new EmailValidatorBehavior(), "ann@example.com"));
            Assert.Equal(Color.Red, ColorFor(new EmailValidatorBehavior(), "ann.example.com"));
            Assert.Equal(Color.Default, ColorFor(new MaxLengthValidatorBehavior { MaxLength = 11 }, "01712345678"));
            Assert.Equal(Color.Red, ColorFor(new MaxLengthValidatorBehavior { MaxLength = 11 }, "8801712345678"));
        }
    }
}
