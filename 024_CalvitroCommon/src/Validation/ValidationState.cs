/*
 * Validation states ordered by severity, plus an immutable message that pairs a state with its
 * text.
 */
namespace Calvitro.Validation
{
    /// <summary>
    /// Result of a validation, from harmless to worst.
    /// </summary>
    public enum ValidationState
    {
        /// <summary>
        /// Members keep their default values 0 to 6, so a larger value means a worse state and
        /// states compare numerically.
        /// </summary>
        Ok,
        Info,
        Warning,
        Obsolete,
        InvalidForCalculation,
        InvalidForSave,
        Error
    }

    public interface IValidationMessage
    {
        ValidationState State { get; }

        string Message { get; }
    }

    public class ValidationMessage : IValidationMessage
    {
        public ValidationMessage(ValidationState state, string message)
        {
            State = state;
            Message = message;
        }

        public ValidationState State { get; }

        public string Message { get; }
    }
}
