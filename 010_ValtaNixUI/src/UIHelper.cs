using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using System.Text;
using System.Windows.Media;

using log4net;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Static helpers that turn results into localized messages, show the message and task dialogs,
    /// and open the help file. Localized texts come from App.LoadString, whose null return for a
    /// missing key is handled as a fallback below.
    /// </summary>
    internal static class UIHelper
    {
        /// <summary>Returns the concatenated error messages of all unsuccessful results in the collection.
        /// Each message is built as in the single result overload. Returns null when no result failed.
        /// </summary>
        public static string GetErrorMessageFromResult(System.Collections.Generic.ICollection<Result> results)
        {
            // Starts as null so that a collection with no failures, or an empty collection,
            // returns null rather than an empty string. Concatenating onto null with += yields
            // just the appended text.
            string errorText = null;
            foreach (var result in results)
            {
                if (!result.IsSuccess)
                {
                    // Each failed result adds its own full chain, and each chain already ends with
                    // a line break from AppendLine, so the messages stay on separate lines without
                    // any separator here.
                    errorText += UIHelper.GetErrorMessageFromResult(result);
                }
            }

            return errorText;
        }

        /// <summary>Returns a shortened message of the result with multiple lines including inner results, if they exist.
        /// The returned string is localized and is either the Result Value itself or its description. Unknown codes
        /// that do not have a description are also returned as their actual code value. This function does not
        /// return null or an empty string for any circumstances. The returned string always has a value including
        /// the result value code itself.</summary>
        public static string GetErrorMessageFromResult(Result result)
        {
            // Initialize
            if (result.IsSuccess)
            {
                // A successful result returns the success text alone, and its inner results are
                // not walked.
                return App.LoadString("ResultValue.Success");
            }

            // Go through the result chain
            StringBuilder errorMessageBuilder = new StringBuilder();
            // Loaded once before the loop, because the same prefix is used for every inner result
            // in the chain.
            string innerResultPrefix = App.LoadString("ResultValue.InnerResultPrefix");

            // The chain ends at the first null InnerResult. A chain that loops back to an earlier
            // result would never end.
            for (Result r = result; r != null; r = r.InnerResult) // go through all inner results
            {
                // current result is being checked - add the prefixes when this is an inner result.
                if (!object.ReferenceEquals(r, result))
                {
                    // Only inner results are prefixed. The outer result starts the message without
                    // indentation, so a chain of three gives one plain line followed by two
                    // prefixed lines.
                    errorMessageBuilder.Append(innerResultPrefix);
                }

                DeviceResult deviceResult = r as DeviceResult;
                // A result can be both a LowLevelResult and a DeviceResult, so the low-level check
                // must come first. If the branches were swapped, the low-level error code would
                // never be shown for such a result.
                LowLevelResult lowLevelResult = r as LowLevelResult; // is it both the low-level and device specific?

                if (lowLevelResult != null)
                {
                    // The format arguments are serial number, description, code name and source,
                    // in that order. The localized format string must use placeholders 0 to 3 in
                    // that same order.
                    errorMessageBuilder.AppendLine(string.Format(App.LoadString("ResultValue.LowLevelResultFormat"),
                                                               lowLevelResult.SerialNumber,
                                                               UIHelper.GetLowLevelErrorDescription(lowLevelResult.Error),
                                                               UIHelper.GetEnumText<LowLevelErrorCode>(lowLevelResult.Error),
                                                               GetResultSourceDescription(lowLevelResult.Source)
                        ));
                }
                else if (deviceResult != null)
                {
                    errorMessageBuilder.AppendLine(string.Format(App.LoadString("ResultValue.DeviceResultFormat"),
                                                               deviceResult.SerialNumber,
                                                               UIHelper.GetResultValueDescription(deviceResult.Value),
                                                               UIHelper.GetEnumText<ResultValue>(deviceResult.Value),
                                                               UIHelper.GetResultSourceDescription(deviceResult.Source)
                        ));
                }
                else
                {
                    // A plain result has no serial number, so its format takes only three
                    // arguments: description, code name and source.
                    errorMessageBuilder.AppendLine(string.Format(App.LoadString("ResultValue.ResultFormat"),
                                                               UIHelper.GetResultValueDescription(r.Value),
                                                               UIHelper.GetEnumText<ResultValue>(r.Value),
                                                               UIHelper.GetResultSourceDescription(r.Source)
                        ));
                }
            }
            return errorMessageBuilder.ToString();
        }

        /// <summary>This method shows a simple message in a message box like window based on the properties supplied.
        /// The owner window is optional and is not used if it is null.</summary>
        public static void ShowMessage(string title, string message, string details, ImageSource imageSource, Window owner)
        {
            MessageWindow taskWindow = new MessageWindow();

            // Add configuration
            if (owner != null && owner.IsInitialized)
            {
                // The owner is set only when it is already initialized, which covers dialogs shown
                // during startup before the main window exists.
                taskWindow.Owner = owner;
            }

            taskWindow.Title = title;
            taskWindow.textBlockMessage.Text = message;

            // When there are no details, the separator is hidden as well as the text, so no empty
            // divider line is left in the window.
            if (string.IsNullOrEmpty(details))
            {
                taskWindow.separatorDetails.Visibility = Visibility.Collapsed;
                taskWindow.textBlockDetails.Visibility = Visibility.Collapsed;
            }
            else
            {
                taskWindow.textBlockDetails.Text = details;
            }

            if (imageSource != null)
            {
                taskWindow.imageIcon.Source = imageSource;
            }
            else
            {
                taskWindow.imageIcon.Visibility = Visibility.Collapsed;
            }

            // Show dialog
            taskWindow.ShowDialog();
        }

        /// <summary>Shows a task-like message window which has a rich context for the message and command buttons for the user to click.</summary>
        public static TaskWindowCommonButtonID ShowTaskMessage(TaskWindowOptions configOptions)
        {
            // Unlike ShowMessage, the owner is assigned without any check, so a null owner simply
            // gives an unowned window.
            TaskWindow taskWindow = new TaskWindow();

            // Add configuration
            taskWindow.Owner = configOptions.Owner;
            taskWindow.Title = configOptions.Title;
            taskWindow.textBlockMainInstruction.Text = configOptions.MainInstructions;

            // Only one, two or three command buttons are handled. With any other count, including
            // zero, the buttons keep their default state from the window.
            if (configOptions.CommandButtons.Length == 3) // Show only the buttons necessary
            {
                taskWindow.textBlockCommand1.Text = configOptions.CommandButtons[0].Text;
                taskWindow.textBlockCommand1Details.Text = configOptions.CommandButtons[0].Details;
                taskWindow.CommandButton1.IsDefault = configOptions.CommandButtons[0].IsDefault;
                taskWindow.CommandButton1.IsCancel = configOptions.CommandButtons[0].IsCancel;
                taskWindow.Command1ID = configOptions.CommandButtons[0].ID;

                taskWindow.textBlockCommand2.Text = configOptions.CommandButtons[1].Text;
                taskWindow.textBlockCommand2Details.Text = configOptions.CommandButtons[1].Details;
                taskWindow.CommandButton2.IsDefault = configOptions.CommandButtons[1].IsDefault;
                taskWindow.CommandButton2.IsCancel = configOptions.CommandButtons[1].IsCancel;
                taskWindow.Command2ID = configOptions.CommandButtons[1].ID;

                taskWindow.textBlockCommand3.Text = configOptions.CommandButtons[2].Text;
                taskWindow.textBlockCommand3Details.Text = configOptions.CommandButtons[2].Details;
                taskWindow.CommandButton3.IsDefault = configOptions.CommandButtons[2].IsDefault;
                taskWindow.CommandButton3.IsCancel = configOptions.CommandButtons[2].IsCancel;
                taskWindow.Command3ID = configOptions.CommandButtons[2].ID;
            }
            else if (configOptions.CommandButtons.Length == 2)
            {
                taskWindow.textBlockCommand1.Text = configOptions.CommandButtons[0].Text;
                taskWindow.textBlockCommand1Details.Text = configOptions.CommandButtons[0].Details;
                taskWindow.CommandButton1.IsDefault = configOptions.CommandButtons[0].IsDefault;
                taskWindow.CommandButton1.IsCancel = configOptions.CommandButtons[0].IsCancel;
                taskWindow.Command1ID = configOptions.CommandButtons[0].ID;


                taskWindow.textBlockCommand2.Text = configOptions.CommandButtons[1].Text;
                taskWindow.textBlockCommand2Details.Text = configOptions.CommandButtons[1].Details;
                taskWindow.CommandButton2.IsDefault = configOptions.CommandButtons[1].IsDefault;
                taskWindow.CommandButton2.IsCancel = configOptions.CommandButtons[1].IsCancel;
                taskWindow.Command2ID = configOptions.CommandButtons[1].ID;

                // Unused buttons are collapsed rather than left blank, so they take no space in
                // the layout.
                taskWindow.CommandButton3.Visibility = Visibility.Collapsed;
            }
            else if (configOptions.CommandButtons.Length == 1)
            {
                taskWindow.textBlockCommand1.Text = configOptions.CommandButtons[0].Text;
                taskWindow.textBlockCommand1Details.Text = configOptions.CommandButtons[0].Details;
                taskWindow.CommandButton1.IsDefault = configOptions.CommandButtons[0].IsDefault;
                taskWindow.CommandButton1.IsCancel = configOptions.CommandButtons[0].IsCancel;
                taskWindow.Command1ID = configOptions.CommandButtons[0].ID;


                taskWindow.CommandButton2.Visibility = Visibility.Collapsed;
                taskWindow.CommandButton3.Visibility = Visibility.Collapsed;
            }

            if (string.IsNullOrEmpty(configOptions.Content))
            {
                taskWindow.separatorDetails.Visibility = Visibility.Collapsed;
                taskWindow.textBlockContextText.Visibility = Visibility.Collapsed;
            }
            else
            {
                taskWindow.textBlockContextText.Text = configOptions.Content;
            }

            if (configOptions.MainIcon != null)
            {
                taskWindow.imageIcon.Source = configOptions.MainIcon;
            }
            else
            {
                taskWindow.imageIcon.Visibility = Visibility.Collapsed;
            }

            // Show dialog
            taskWindow.ShowDialog();
            // This value is read after ShowDialog returns, so it holds whatever the window
            // recorded when the user closed it.
            return taskWindow.SelectedButtonID;
        }

        /// <summary>Attempts to open the first chm help file found in the application directory.</summary>
        public static void ShowHelpFile(Window owner)
        {
            // Select the charm file in the application directory
            bool isSuccess = false;
            try
            {
                // Files are looked for in the application base directory, not the current working
                // directory. When several .chm files exist, the first one returned is opened, and
                // that order is not guaranteed.
                string[] charmFiles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.chm");

                if (charmFiles.Length > 0)
                {
                    Process.Start(charmFiles[0]);
                    // The flag is set only after Process.Start returns without throwing. No file
                    // at all, or a Win32 failure, both lead to the error message below.
                    isSuccess = true;
                }
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                // Only Win32Exception is caught. Directory access errors thrown by GetFiles are
                // not caught here and propagate to the caller.
                Log.Error("ValtaNix help file cannot be found.", exception);
            }

            if (!isSuccess)
            {
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("ShowHelpFileFailed"), null, ImageSourceError, owner);
            }
        }

        /// <summary>Gets result source description from its code. If the code is unknown, it gives the "ResultSource.Unknown" text.</summary>
        public static string GetResultSourceDescription(ResultSource source)
        {
            // Enum.GetName returns null for a value with no named member, for example a number
            // cast to the enum type, which takes the Unknown fallback.
            string sourceKey = Enum.GetName(typeof(ResultSource), source);
            string sourceDescription = null;
            if (sourceKey != null)
            {
                // When the localized key is missing, LoadString returns null, and the next check
                // handles that case too.
                sourceDescription = App.LoadString("ResultSource." + sourceKey);
            }
            if (sourceDescription == null)
            {
                sourceDescription = App.LoadString("ResultSource.Unknown");
            }
            return sourceDescription;
        }

        /// <summary>Returns the enum code (name) if the input is an enum. Returns the integer value otherwise (cast to a string). This function never returns null.</summary>
        public static string GetEnumText<T>(T value)
        {
            string text = null;

            // If it is an enum, get the value name
            Type type = typeof(T);
            // For a type that is not an enum, such as an integer, GetName is skipped and ToString
            // is used below.
            if (type.IsEnum)
            {
                text = Enum.GetName(type, value);
            }

            // When unknown enum or just integer, cast it to a string
            if (text == null)
            {
                // An undefined enum value gives its number here, for example 42. A null reference
                // value would throw at this point.
                text = value.ToString();
            }

            return text;
        }

        /// <summary>
        /// Pack URIs point to resources compiled into the application assembly. These images are
        /// created once and shared by all dialogs.
        /// </summary>
        public static readonly ImageSource ImageSourceInfo = new BitmapImage(new Uri(string.Format("pack://application:,,,{0}", "/Images/Icons/info.png"), UriKind.RelativeOrAbsolute));
        public static readonly ImageSource ImageSourceWarning = new BitmapImage(new Uri(string.Format("pack://application:,,,{0}", "/Images/Icons/alert.png"), UriKind.RelativeOrAbsolute));
        public static readonly ImageSource ImageSourceError = new BitmapImage(new Uri(string.Format("pack://application:,,,{0}", "/Images/Icons/error.png"), UriKind.RelativeOrAbsolute));
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(UIHelper));

        #region ResultValue

        /// <summary>Gets result value description from its code. If the code is unknown, it gives the "ResultValue.UnknownError" text.</summary>
        public static string GetResultValueDescription(ResultValue value)
        {
            string valueKey;
            string resultValueName = Enum.GetName(typeof(ResultValue), value);
            // This test also treats whitespace as missing, whereas the low-level version below
            // checks only for null.
            if (!string.IsNullOrWhiteSpace(resultValueName))
            {
                valueKey = "ResultValue." + resultValueName;
            }
            else
            {
                valueKey = "ResultValue.UnknownError";
            }

            string valueDescription = App.LoadString(valueKey);
            if (valueDescription == null)
            {
                // May still return null if this fallback key is missing too, so callers can get
                // null even when the enum value is known.
                valueDescription = App.LoadString("Error.NoDescriptionExists"); // if the string "ResultValue.SomeText" does not exist, use this. If this does not exist too, return null as the last resort
            }

            return valueDescription;
        }

        #endregion ResultValue

        #region LowLevelErrorCode

        /// <summary>Gets low-level error code description from its code. If the code is unknown, it gives the "ReturnCode.UnknownError" text.</summary>
        public static string GetLowLevelErrorDescription(LowLevelErrorCode error)
        {
            string errorKey;
            string lowLevelErrorName = Enum.GetName(typeof(LowLevelErrorCode), error);
            if (lowLevelErrorName != null)
            {
                errorKey = "ReturnCode." + lowLevelErrorName;
            }
            else
            {
                errorKey = "ReturnCode.UnknownError";
            }


            string errorDescription = App.LoadString(errorKey);
            if (errorDescription == null)
            {
                // Same two-step fallback as for result values, and null is still possible when
                // both keys are missing.
                errorDescription = App.LoadString("Error.NoDescriptionExists"); // if the string "ReturnCode.SomeText" does not exist, use this. If this does not exist too, return null as the last resort
            }

            return errorDescription;
        }

        #endregion LowLevelErrorCode
    }
}
