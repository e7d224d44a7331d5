namespace ValtaNix.UI
{
    /// <summary>
    /// One command button of a task window: its ID, text, details and default/cancel roles.
    /// </summary>
    public class TaskWindowButtonData
    {
        public TaskWindowButtonData(TaskWindowCommonButtonID id, string text, string details, bool isDefault, bool isCancel)
        {
            this.ID = id;
            this.Text = text;
            this.Details = details;
            this.IsDefault = isDefault;
            this.IsCancel = isCancel;
        }

        public TaskWindowCommonButtonID ID { get; private set; }

        public string Text { get; private set; }

        public string Details { get; private set; }

        public bool IsDefault { get; private set; }

        public bool IsCancel { get; private set; }
    }
}
