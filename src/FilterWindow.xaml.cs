/*
 * A window that lets the user choose the width of an average filter over flow values read from
 * file, kept between a minimum of 2 and the number of loaded values. The constructor stores the
 * device type, whether a filter is active and the current width, then DisplayCurrentValues clamps
 * that width, fills the labels and enables the buttons. Apply, Remove and Cancel arrive through
 * button clicks, command bindings or the F8, F5 and F3 keys. Each one sets the public result
 * properties before closing, and the caller reads them afterwards. Typed input accepts digits only
 * and is range-checked as each character is entered.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace FlowInspector3 {
    public partial class FilterWindow : Window, IComponentConnector {
        /// <summary>
        /// Set by PropertyChanged to whether the typed value differs from _currentFilterValue.
        /// </summary>
        private bool _propertiesChanged;

        public bool FilterInEffect { get; private set; }
        public bool ApplyFilter { get; private set; }
        public bool RemoveFilter { get; private set; }
        /// <summary>
        /// Only DoApply and DoRemove change this to Yes. Cancelling or closing the window any other
        /// way leaves No.
        /// </summary>
        public MessageBoxResult CloseResult { get; private set; } = MessageBoxResult.No;
        /// <summary>
        /// Stays -1 unless ActuallyApplyFilter parses the text box, so a Remove or Cancel result
        /// carries -1.
        /// </summary>
        public int NewFilterValue { get; private set; } = -1;
        /// <summary>
        /// The initialiser reads the global value, but the constructor overwrites it with its
        /// argument.
        /// </summary>
        private int _currentFilterValue { get; set; } = Globals.FilterValue_Current;
        private DeviceTypes DeviceType;
        /// <summary>
        /// The minimum is fixed at 2. The maximum also starts at 2 and is raised by
        /// DisplayCurrentValues to the flow-value count when that count is above 2.
        /// </summary>
        private int _minimumFilterValue { get; set; } = 2;
        private int _maximumFilterValue { get; set; } = 2;

        public FilterWindow(DeviceTypes DeviceType, bool _FilterInEffect, int _CurrentFilterValue) {
            this.DeviceType = DeviceType;
            FilterInEffect = _FilterInEffect;
            _currentFilterValue = _CurrentFilterValue;
            Title = Globals.FilterWindowTitle;
            InitializeComponent();
            // Must run after InitializeComponent, because it writes to the labels, text box and
            // buttons that the call creates.
            DisplayCurrentValues();
        }

        /// <summary>
        /// Command overload. Checking IsEnabled keeps a command from acting when
        /// DisplayCurrentValues has disabled the button.
        /// </summary>
        private void ButtonApply_Click(object sender, ExecutedRoutedEventArgs e) {
            if (ButtonApply.IsEnabled) {
                DoApply();
            }
        }

        private void ButtonRemove_Click(object sender, ExecutedRoutedEventArgs e) {
            if (ButtonRemove.IsEnabled) {
                DoRemove();
            }
        }

        /// <summary>
        /// Cancel is never gated, so it works even when Apply and Remove are disabled.
        /// </summary>
        private void ButtonCancel_Click(object sender, ExecutedRoutedEventArgs e) {
            DoCancel();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            DoCancel();
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e) {
            if (ButtonRemove.IsEnabled) {
                DoRemove();
            }
        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e) {
            if (ButtonApply.IsEnabled) {
                DoApply();
            }
        }

        /// <summary>
        /// Reached only from DoApply after the range checks pass. It re-reads the text box rather
        /// than the tested text, and sets the result properties before Close so the caller sees
        /// them once the window has closed.
        /// </summary>
        private void ActuallyApplyFilter() {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName);

            try {
                ApplyFilter = true;
                NewFilterValue = Utilities.ReturnValidInt(TextBoxFilterNew.Text);
                CloseResult = MessageBoxResult.Yes;
                Close();
            } catch (Exception ex) {
                LogFile.LogError(MethodName, ex);
            }
        }

        /// <summary>
        /// Has two modes. Called with no arguments, it validates the text box and applies the value
        /// if it is in range. With UpdateDisplayOnly true, which NumberValidationTextBox uses, it
        /// only shows or hides the warning. Example: with a maximum of 10, testing "12" shows
        /// "Invalid Filter Value: '12'", while testing "5" hides the warning and applies nothing.
        /// </summary>
        private void DoApply(string TextToTest = "", bool UpdateDisplayOnly = false) {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName);

            try {
                string text = TextBoxFilterNew.Text;

                // Used when testing typed text input to ensure building the entire string at the point of conversion.
                if (TextToTest.Length > 0) {
                    text = TextToTest;
                }

                // The warning is hidden first so that it stays visible only when this call finds a
                // problem.
                Label_WarningFilter_Label.Visibility = Visibility.Collapsed;

                if (text.Length > 0) {
                    if (Utilities.ReturnValidInt(text) < _minimumFilterValue) {
                        LogFile.LogWarning(MethodName, string.Format("Unable to Apply Requested Filter Value '{0}', Filter Value is too Low: MinimumFilterValue:  {1}", Utilities.ReturnValidInt(text), _minimumFilterValue));
                        Label_WarningFilter_Label.Content = "Invalid Filter Value: '" + text + "'";
                        Label_WarningFilter_Label.Visibility = Visibility.Visible;
                    } else if (Utilities.ReturnValidInt(text) > _maximumFilterValue) {
                        LogFile.LogWarning(MethodName, string.Format("Unable to Apply Requested Filter Value '{0}', Filter Value is too High: MaximumFilterValue:  {1}", Utilities.ReturnValidInt(text), _maximumFilterValue));
                        Label_WarningFilter_Label.Content = "Invalid Filter Value: '" + text + "'";
                        Label_WarningFilter_Label.Visibility = Visibility.Visible;
                    } else if (!UpdateDisplayOnly) {
                        LogFile.LogWarning(MethodName, string.Format("Applying Requested Filter Value '{0}'..", Utilities.ReturnValidInt(text)));
                        ActuallyApplyFilter();
                    }
                } else {
                    Label_WarningFilter_Label.Content = "Invalid Filter Value: 'None'";
                    Label_WarningFilter_Label.Visibility = Visibility.Visible;
                }
            } catch (Exception ex) {
                LogFile.LogError(MethodName, ex);
            }
        }

        /// <summary>
        /// Sets only RemoveFilter, so NewFilterValue stays -1 and ApplyFilter stays false.
        /// </summary>
        private void DoRemove() {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName);

            try {
                RemoveFilter = true;
                CloseResult = MessageBoxResult.Yes;
                Close();
            } catch (Exception ex) {
                LogFile.LogError(MethodName, ex);
            }
        }

        /// <summary>
        /// Leaves every result flag false and CloseResult at No.
        /// </summary>
        private void DoCancel() {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName);

            try {
                Close();
            } catch (Exception ex) {
                LogFile.LogError(MethodName, ex);
            }
        }

        /// <summary>
        /// The two device branches do the same steps and differ only in the global log object they
        /// count. FT_DATA and AG_NEW_DATA use FTFlowLogObject_ReadFromFile, and AG_V2_DATA uses
        /// AGFlowLogObject_ReadFromFile.
        /// </summary>
        private void DisplayCurrentValues() {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName);

            try {
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA) {
                    Label_Values.Content = string.Format("{0}", Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count);
                    // Example: 50 loaded values give a maximum of 50, while 0 or 1 values give 2,
                    // so the range never falls below the minimum.
                    _maximumFilterValue = Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count > 2 ? Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count : 2;

                    // Clamps the incoming width into the range. Example: with a maximum of 50, a
                    // value of 0 becomes 2 and a value of 80 becomes 50.
                    if (_currentFilterValue < _minimumFilterValue) {
                        _currentFilterValue = _minimumFilterValue;
                    } else if (_currentFilterValue > _maximumFilterValue) {
                        _currentFilterValue = _maximumFilterValue;
                    } else {
                        _currentFilterValue = _currentFilterValue;
                    }

                    if (FilterInEffect) {
                        Label_FilterCurrent.Content = string.Format("{0}", _currentFilterValue);
                    } else {
                        // With no filter active, the label shows "None" and puts the clamped width
                        // in parentheses.
                        Label_FilterCurrent.Content = string.Format("None  ({0})", _currentFilterValue);
                    }

                    // Setting Text raises TextChanged. Because _currentFilterValue is already
                    // clamped, PropertyChanged finds no difference and leaves the border unmarked.
                    TextBoxFilterNew.Text = string.Format("{0}", _currentFilterValue);
                    Label_WarningFilter_Label.Visibility = Visibility.Collapsed;
                    Label_WarningFilter_Label.Content = "";
                    Label_WarningValues_Label.Visibility = Visibility.Collapsed;

                    // Check Flow Values to see if there are enough to be able to use the Average Filter...
                    if (Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count <= 1) {
                        Label_WarningValues_Label.Content = string.Format("Insufficient Flow Values for Average Filter: {0}", Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count);
                        Label_WarningValues_Label.Visibility = Visibility.Visible;
                        ButtonRemove.IsEnabled = false;
                        ButtonApply.IsEnabled = false;
                    } else if (FilterInEffect) {
                        ButtonRemove.IsEnabled = true;
                    } else {
                        ButtonRemove.IsEnabled = false;
                    }
                } else if (DeviceType == DeviceTypes.AG_V2_DATA) {
                    Label_Values.Content = string.Format("{0}", Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count);
                    _maximumFilterValue = Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count > 2 ? Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count : 2;

                    if (_currentFilterValue < _minimumFilterValue) {
                        _currentFilterValue = _minimumFilterValue;
                    } else if (_currentFilterValue > _maximumFilterValue) {
                        _currentFilterValue = _maximumFilterValue;
                    } else {
                        _currentFilterValue = _currentFilterValue;
                    }

                    if (FilterInEffect) {
                        Label_FilterCurrent.Content = string.Format("{0}", _currentFilterValue);
                    } else {
                        Label_FilterCurrent.Content = string.Format("None  ({0})", _currentFilterValue);
                    }

                    TextBoxFilterNew.Text = string.Format("{0}", _currentFilterValue);
                    Label_WarningFilter_Label.Visibility = Visibility.Collapsed;
                    Label_WarningFilter_Label.Content = "";
                    Label_WarningValues_Label.Visibility = Visibility.Collapsed;

                    // Check Flow Values to see if there are enough to be able to use the Average Filter...
                    if (Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count <= 1) {
                        Label_WarningValues_Label.Content = string.Format("Insufficient Flow Values for Average Filter: {0}", Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count);
                        Label_WarningValues_Label.Visibility = Visibility.Visible;
                        ButtonRemove.IsEnabled = false;
                        ButtonApply.IsEnabled = false;
                    } else if (FilterInEffect) {
                        ButtonRemove.IsEnabled = true;
                    } else {
                        ButtonRemove.IsEnabled = false;
                    }
                } else {
                    // For any other device type, nothing is counted, and the minimum and maximum
                    // labels below show 2 and 2.
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(MethodName, DeviceType);
                }

                Utilities.UpdateChangedBorderBorder(Border_FilterNew, false);
                Label_Min.Content = string.Format("{0}", _minimumFilterValue);
                Label_Max.Content = string.Format("{0}", _maximumFilterValue);
            } catch (Exception ex) {
                LogFile.LogError(MethodName, ex);
            }
        }

        /// <summary>
        /// Handles only the name TextBoxFilterNew. It marks the border as changed when the typed
        /// value differs from the current width. Example: with a current width of 5, typing 7 sets
        /// changed to true, and typing 5 sets it back to false.
        /// </summary>
        private void PropertyChanged(string Name, int Value) {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            bool NewPropertiesChanged = false;
            System.Windows.Controls.Border PropertiesBorder = null;

            if (Name == "TextBoxFilterNew") {
                LogFile.LogInfo(string.Format("{0}: {1}", Name, Value));

                NewPropertiesChanged = (Value == _currentFilterValue) ? false : true;
                PropertiesBorder = Border_FilterNew;
            } else {
                Messages.ShowAndLogMessage(MethodName + ": Implement Name Switch() Case for Name: " + Name);
            }

            // Any other name leaves NewPropertiesChanged false, so the flag is reset.
            _propertiesChanged = NewPropertiesChanged;

            if (PropertiesBorder != null) {
                Utilities.UpdateChangedBorderBorder(PropertiesBorder, NewPropertiesChanged);
            }
        }

        private void TextBoxFilterNew_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            System.Windows.Controls.TextBox textBox = (System.Windows.Controls.TextBox)sender;

            // Empty text is skipped, so clearing the box leaves the border as it was.
            if (textBox.Text.Length > 0) {
                PropertyChanged(textBox.Name, Utilities.ReturnValidInt(textBox.Text));
            }
        }

        private void TextBoxFilterNew_KeyDown(object sender, KeyEventArgs e) {
            // Return takes no action. F8, F5 and F3 mirror Apply, Remove and Cancel, with the same
            // IsEnabled gating as the buttons.
            if (e.Key == Key.Return) {

            } else if (e.Key == Key.F8) {
                if (ButtonApply.IsEnabled) {
                    DoApply();
                }
            } else if (e.Key == Key.F5) {
                if (ButtonRemove.IsEnabled) {
                    DoRemove();
                }
            } else if (e.Key == Key.F3) {
                if (ButtonCancel.IsEnabled) {
                    DoCancel();
                }
            }
        }

        /// <summary>
        /// Setting e.Handled to true rejects the typed text. The pattern matches any non-digit, so
        /// letters, signs and spaces never reach the box.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e) {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try {
                Regex regex = new Regex("[^0-9]+");
                e.Handled = regex.IsMatch(e.Text);

                if (e.Handled == false) {
                    System.Windows.Controls.TextBox textBox = (System.Windows.Controls.TextBox)sender;

                    // The value checked is the text as typing makes it: the selection, if any,
                    // replaced by the character at the caret.
                    string NewText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);

                    if (textBox.Name == "TextBoxFilterNew") {
                        // Display-only call, so low values are allowed through with a warning.
                        // Example: with a minimum of 2, typing "1" on the way to "15" is accepted.
                        DoApply(NewText, true);

                        // Always disallow a number if it is too high...
                        if (Utilities.ReturnValidInt(NewText) > _maximumFilterValue) {
                            e.Handled = true;
                        }
                    }
                }
            } catch (Exception ex) {
                LogFile.LogError(MethodName, ex);
            }
        }

    }
}
