/*
 * Exercises the UI validation attributes through their Validate(value, null) call: an empty result
 * means the value passes, and each failed rule yields one message with a state and a text. One
 * helper turns every result into an array, so all attributes are checked the same way. The last
 * test reaches the Databinder's private message combiner by reflection to see how several messages
 * fold into one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Validation;
using Xunit;

namespace Calvitro.Tests.Controls
{
    public class ValidationAttributeTests
    {
        private static IValidationMessage[] Validate(UIValidationAttribute attribute, object value)
        {
            // ToArray runs the whole enumeration here, so a message or exception produced while
            // enumerating shows up inside the calling assertion, as in the Assert.Throws cases
            // below.
            return attribute.Validate(value, null).ToArray();
        }

        [Fact]
        public void MinComparesAcrossNumberTypes()
        {
            // The limit is a double while 5 and 4 are boxed ints, so the attribute must compare
            // across number types; 4.5 itself passes, so the lower bound is inclusive.
            var min = new UIValidationMinAttribute(4.5);
            Assert.Empty(Validate(min, 5));
            Assert.Empty(Validate(min, 4.5));
            var message = Assert.Single(Validate(min, 4));
            Assert.Equal(ValidationState.Error, message.State);
            // Replacing commas lets one expected text hold whether the current culture prints the
            // limit as 4,5 or 4.5.
            Assert.Equal("Wert 4 darf nicht kleiner als 4.5 sein.", message.Message.Replace(',', '.'));
        }

        [Fact]
        public void MaxWarnsAboveTheLimit()
        {
            // With a limit of 10, the limit itself and a missing value both pass; only 10.5 fails,
            // and it carries the Warning state given here rather than an error.
            var max = new UIValidationMaxAttribute(10, ValidationState.Warning);
            Assert.Empty(Validate(max, 10));
            Assert.Empty(Validate(max, null));
            Assert.Equal(ValidationState.Warning, Assert.Single(Validate(max, 10.5)).State);
        }

        [Fact]
        public void NotInRangeRejectsValuesInsideTheRange()
        {
            var range = new UIValidationNotInRangeAttribute(1, 3);
            Assert.Empty(Validate(range, 0));
            Assert.Empty(Validate(range, 4));
            Assert.Single(Validate(range, 2));
        }

        [Fact]
        public void RegexMatchesTextAndRejectsOtherTypes()
        {
            // No state is passed here, yet the failing message is InvalidForSave and its text is
            // the description given as the second argument.
            var regex = new UIValidationStringRegexAttribute("^[A-Z]{3}$", "drei Großbuchstaben");
            Assert.Empty(Validate(regex, "ABC"));
            var message = Assert.Single(Validate(regex, "AB1"));
            Assert.Equal(ValidationState.InvalidForSave, message.State);
            Assert.Equal("drei Großbuchstaben", message.Message);
            // A null text counts as one failure, while a value that is not text, such as the int
            // 5, is refused with an ArgumentException instead of a message.
            Assert.Single(Validate(regex, null));
            Assert.Throws<ArgumentException>(() => Validate(regex, 5));
        }

        [Fact]
        public void NotBlankRejectsNullAndWhitespace()
        {
            var notBlank = new UIValidationNotBlankAttribute(ValidationState.Error);
            Assert.Empty(Validate(notBlank, "x"));
            Assert.Equal("darf nicht leer sein", Assert.Single(Validate(notBlank, "  ")).Message);
            Assert.Single(Validate(notBlank, null));
        }

        [Fact]
        public void AssertTrueNamesTrueAsTheRequiredValue()
        {
            var assertTrue = new UIValidationAssertTrueAttribute(ValidationState.Error);
            Assert.Empty(Validate(assertTrue, true));
            Assert.Equal("Wert False muss True sein", Assert.Single(Validate(assertTrue, false)).Message);
        }

        [Fact]
        public void StringMaxLengthPassesEmptyText()
        {
            var maxLength = new UIValidationStringMaxLength(3);
            // With a maximum of 3, an empty string and a string of exactly 3 characters pass; only
            // the fourth character fails.
            Assert.Empty(Validate(maxLength, ""));
            Assert.Empty(Validate(maxLength, "abc"));
            Assert.Single(Validate(maxLength, "abcd"));
        }

        [Fact]
        public void FileAndDirectoryMustExist()
        {
            // A GUID in the folder name keeps runs apart, and the finally block deletes the folder
            // with everything in it.
            string directory = Path.Combine(Path.GetTempPath(), "calvitro-controls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                string file = Path.Combine(directory, "a.txt");
                File.WriteAllText(file, "a");
                var fileExists = new UIValidationFileExistsAttribute(ValidationState.Error);
                var directoryExists = new UIValidationDirectoryExistsAttribute(ValidationState.Warning);

                Assert.Empty(Validate(fileExists, file));
                Assert.Contains(Path.Combine(directory, "b.txt"), Assert.Single(Validate(fileExists, Path.Combine(directory, "b.txt"))).Message);
                Assert.Empty(Validate(directoryExists, directory));
                Assert.Equal(ValidationState.Warning, Assert.Single(Validate(directoryExists, Path.Combine(directory, "sub"))).State);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void DatesMustLieInThePastOrFuture()
        {
            var past = new UIValidationdateTimePastAttribute();
            var future = new UIValidationDateTimeFutureAttribute();
            DateTime yesterday = DateTime.Now.AddDays(-1);
            DateTime tomorrow = DateTime.Now.AddDays(1);

            Assert.Empty(Validate(past, yesterday));
            Assert.Single(Validate(past, tomorrow));
            // A DateTime? that holds a value boxes as a plain DateTime, so this passes the same
            // object type as the other calls.
            Assert.Empty(Validate(future, (DateTime?)tomorrow));
            Assert.Single(Validate(future, yesterday));
            Assert.Throws<ArgumentException>(() => Validate(past, "gestern"));
        }

        [Fact]
        public void CombinedMessagesTakeTheWorstState()
        {
            // The combining service is private to the Databinder, whose property binder cannot
            // run under Mono, so it is reached by reflection.
            MethodInfo combine = typeof(Databinder).GetNestedType("DatabindingServiceValidation", BindingFlags.NonPublic).GetMethod("CombineMessages");
            var messages = new IValidationMessage[] { new ValidationMessage(ValidationState.Info, "Hinweis"), new ValidationMessage(ValidationState.Error, "Fehler") };

            // The array is wrapped in an object[] so that Invoke passes it as the single argument
            // of the static method rather than as its argument list.
            var combined = (IValidationMessage)combine.Invoke(null, new object[] { messages });

            Assert.Equal(ValidationState.Error, combined.State);
            // Error outranks Info, so the combined state is Error and the Error text comes first,
            // followed by the Info text on a new line.
            Assert.Equal("Fehler" + Environment.NewLine + "Hinweis", combined.Message);
        }
    }
}
