// Stand-in for DevExpress WPF validation types (DevExpress.Xpf.Editors.Validation and
// DevExpress.XtraEditors.DXErrorProvider), not the vendor's code: written from the callers in
// 010_ValtaNixUI, whose Validate handlers set an ErrorType on the event arguments.
namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>
    /// How serious a validation error is.
    /// </summary>
    public enum ErrorType
    {
        Default,
        Critical
    }
}

namespace DevExpress.Xpf.Editors.Validation
{
    using DevExpress.XtraEditors.DXErrorProvider;

    /// <summary>
    /// The error an editor holds after a Validate handler rejected its value.
    /// </summary>
    public class BaseValidationError
    {
        public BaseValidationError(object errorContent, ErrorType errorType)
        {
            this.ErrorContent = errorContent;
            this.ErrorType = errorType;
        }

        public object ErrorContent { get; private set; }

        public ErrorType ErrorType { get; private set; }
    }
}
