/*
 * Holds the bindable state of one failsafe update for a single decoder: a progress value, an
 * in-progress flag, a pass/fail outcome and a text summary. Callers set progress and the flag
 * directly. Assigning Results derives OperationResult and ResultSummary from the collection's
 * entries. Assigning null resets the outcome to None and the summary to empty text.
 */
using System.Windows;
using System.Text;

namespace ValtaNix.UI
{
    internal class UIFailsafeUpdateItem : DependencyObject
    {
        private Core.ResultCollection results;

        public static readonly DependencyProperty OperationProgressProperty = DependencyProperty.Register("OperationProgress", typeof(double), typeof(UIFailsafeUpdateItem));
        public static readonly DependencyProperty OperationInProgressProperty = DependencyProperty.Register("OperationInProgress", typeof(bool), typeof(UIFailsafeUpdateItem));
        public static readonly DependencyProperty OperationResultProperty = DependencyProperty.Register("OperationResult", typeof(OperationResult), typeof(UIFailsafeUpdateItem));
        public static readonly DependencyProperty ResultSummaryProperty = DependencyProperty.Register("ResultSummary", typeof(string), typeof(UIFailsafeUpdateItem));

        /// <summary>
        /// Starts idle at progress 0; assigning null to Results here also sets OperationResult to
        /// None and ResultSummary to empty.
        /// </summary>
        public UIFailsafeUpdateItem(UIDecoder decoder)
        {
            this.Decoder = decoder;
            this.OperationProgress = 0;
            this.OperationInProgress = false;
            this.Results = null;
        }

        public UIDecoder Decoder
        {
            get;
            private set;
        }

        public double OperationProgress
        {
            get { return (double)GetValue(OperationProgressProperty); }
            set { SetValue(OperationProgressProperty, value); }
        }

        public bool OperationInProgress
        {
            get { return (bool)GetValue(OperationInProgressProperty); }
            set { SetValue(OperationInProgressProperty, value); }
        }

        public OperationResult OperationResult
        {
            get { return (OperationResult)GetValue(OperationResultProperty); }
            set { SetValue(OperationResultProperty, value); }
        }

        public string ResultSummary
        {
            get { return (string)GetValue(ResultSummaryProperty); }
            set { SetValue(ResultSummaryProperty, value); }
        }

        /// <summary>
        /// A plain auto-property rather than a dependency property, so bindings to it get no change
        /// notification.
        /// </summary>
        public int RequestedDelay
        {
            get;
            set;
        }

        /// <summary>
        /// The getter returns the stored collection, and the setter rebuilds the displayed outcome
        /// from it on every assignment.
        /// </summary>
        public Core.ResultCollection Results
        {
            get { return results; }
            set
            {
                this.results = value;

                StringBuilder sb = new StringBuilder();

                if (value != null)
                {
                    // A complete success produces one localized success line; otherwise each entry
                    // is examined below.
                    if (value.IsCompleteSuccess())
                    {
                        this.OperationResult = OperationResult.Success;
                        sb.AppendLine(App.LoadString("ResultValue.Success"));
                    }
                    else
                    {
                        this.OperationResult = OperationResult.Failure;
                        // File-transfer entries add a line whether they succeeded or failed, while
                        // entries from other sources add a line only on failure. For example, a
                        // successful transfer plus one failed entry from another source gives two
                        // lines.
                        foreach (Core.Result result in results)
                        {
                            if (result.Source == Core.ResultSource.FailsafeFileTransfer)
                            {
                                string formatString;
                                if (result.IsSuccess)
                                {
                                    formatString = "DetailedResult.FailsafeFileTransferSuccess";
                                }
                                else
                                {
                                    // A timed-out transfer is reported with the
                                    // already-in-progress message, not the generic
                                    // transfer-failure message.
                                    if(result.Value == Core.ResultValue.OperationTimedOut)
                                        formatString = "DetailedResult.FailsafeFileTransferAlreadyInProgress";
                                    else
                                        formatString = "DetailedResult.FailsafeFileTransferFailure";
                                }
                                sb.AppendLine(App.LoadString(formatString));
                            }
                            else if(!result.IsSuccess)
                            {
                                sb.AppendLine(UIHelper.GetErrorMessageFromResult(result));
                            }
                        }
                    }
                }
                else
                {
                    this.OperationResult = OperationResult.None;
                    this.ResultSummary = string.Empty;
                }
                // Runs in every branch, so it replaces any earlier summary. For null the builder
                // is still empty, so the summary stays empty text.
                this.ResultSummary = sb.ToString();
            }
        }
    }
}
