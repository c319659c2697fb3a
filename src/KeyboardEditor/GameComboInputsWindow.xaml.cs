/*
 * Edits a game combo as an ordered list of ComboInputItem entries, each wrapping either a
 * WaitTimeData or a GameControllerElementValue<T> whose T is the controller enum type given to the
 * constructor. The constructor turns an existing combo string into items, and the add, remove,
 * move and capture buttons then change that list. Capture uses a
 * ControllerInputRecordingServiceClient that is created on the first capture and torn down in
 * OnClosing. Selection is tracked through each item's PropertyChanged event, and the move and
 * remove buttons follow it. Accept turns the list back into ComboInputsString and sets
 * DialogResult to true; Cancel sets it to false.
 */
using Bririvia.Data.Keyboard;
using Bririvia.Game;
using Bririvia.Keyboard;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// GameComboInputsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class GameComboInputsWindow : Window
    {
        /// <summary>
        /// The controller enum type. Every factory method branches on it, and for a type other than
        /// the five handled ones the parameterless factory returns null.
        /// </summary>
        private Type m_gameElementsEnumType;
        /// <summary>
        /// Bound as the ItemsSource, so its order is the order of the combo and Move calls reorder
        /// the display.
        /// </summary>
        private ObservableCollection<ComboInputItem> m_comboInputItemCollection;
        /// <summary>
        /// The one selected item, or null. It is kept by ComboInputItem_PropertyChanged and cleared
        /// by the remove buttons.
        /// </summary>
        private ComboInputItem m_selectedItem;
        /// <summary>
        /// Stays null until the first capture in which Initialize succeeds; OnClosing stops and
        /// uninitializes it.
        /// </summary>
        private ControllerInputRecordingServiceClient m_gameServiceClient;

        public GameComboInputsWindow(Type gameElementsEnumType, string comboInputsString)
        {
            // Must run first, because the lines that follow use the named controls that it
            // creates.
            InitializeComponent();

            m_gameElementsEnumType = gameElementsEnumType;
            m_comboInputItemCollection = new ObservableCollection<ComboInputItem>();
            ComboInputItemsControl.ItemsSource = m_comboInputItemCollection;
            CaptureElementComboBox.EnumType = gameElementsEnumType;
            AnalogElementComboBox.EnumType = gameElementsEnumType;

            // 既存のコンボ文字列（"要素名:値" と "Wait:ミリ秒" を空白で区切ったもの）を項目にする
            if (!string.IsNullOrWhiteSpace(comboInputsString))
            {
                foreach (string command in comboInputsString.Split(
                    new char[] { GameComboKey.CommandSeparator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A command with no value separator gives a one-element array, so nameValue[1]
                    // throws IndexOutOfRangeException; a value that is not a number, or is out of
                    // range, throws from uint.Parse or sbyte.Parse, and the window is not
                    // constructed.
                    string[] nameValue = command.Split(GameComboKey.CommandValueSeparator);
                    // The comparison is case-sensitive, so only the exact WaitCommandName text
                    // becomes a wait, and any other name is treated as a controller element.
                    if (string.Compare(nameValue[0], GameComboKey.WaitCommandName,
                        StringComparison.InvariantCulture) == 0)
                    {
                        AddComboInputItem(new WaitTimeData() { WaitTime = uint.Parse(nameValue[1]) });
                    }
                    else
                    {
                        AddComboInputItem(CreateGameControllerElementValue(nameValue[0], sbyte.Parse(nameValue[1])));
                    }
                }
            }
        }

        /// <summary>
        /// Shutting down the recording client must not stop the window from closing, so each
        /// failure below is only logged as a warning.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (m_gameServiceClient != null)
            {
                // The finish button is visible only while a recording is running, so a recording
                // is stopped only if one was started and not yet finished.
                if (CaptureFinishButton.Visibility == Visibility.Visible)
                {
                    try
                    {
                        m_gameServiceClient.StopControllerInputRecording();
                    }
                    catch (Exception ex)
                    {
                        ApplicationTraceSource.TraceEvent(
                            TraceEventType.Warning, 0, ex.ToString());
                    }
                }

                try
                {
                    m_gameServiceClient.Uninitialize();
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(
                        TraceEventType.Warning, 0, ex.ToString());
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Builds element data from a saved name. Enum.Parse is case-sensitive and throws
        /// ArgumentException for a name that the enum type lacks. If the type is none of the five,
        /// the instance is null and is returned unchanged.
        /// </summary>
        private object CreateGameControllerElementValue(string elementStr,
            sbyte value)
        {
            object instance = CreateGameControllerElementValue();

            if (m_gameElementsEnumType == typeof(NintendoSwitchElements))
            {
                GameControllerElementValue<NintendoSwitchElements> data =
                    (GameControllerElementValue<NintendoSwitchElements>)instance;
                data.Element = (NintendoSwitchElements)Enum.Parse(
                    m_gameElementsEnumType, elementStr);
                data.Value = value;
            }
            else if (m_gameElementsEnumType == typeof(PlayStation3Elements))
            {
                GameControllerElementValue<PlayStation3Elements> data =
                    (GameControllerElementValue<PlayStation3Elements>)instance;
                data.Element = (PlayStation3Elements)Enum.Parse(
                    m_gameElementsEnumType, elementStr);
                data.Value = value;
            }
            else if (m_gameElementsEnumType == typeof(PlayStation4Elements))
            {
                GameControllerElementValue<PlayStation4Elements> data =
                    (GameControllerElementValue<PlayStation4Elements>)instance;
                data.Element = (PlayStation4Elements)Enum.Parse(
                    m_gameElementsEnumType, elementStr);
                data.Value = value;
            }
            else if (m_gameElementsEnumType == typeof(XBox360Elements))
            {
                GameControllerElementValue<XBox360Elements> data =
                    (GameControllerElementValue<XBox360Elements>)instance;
                data.Element = (XBox360Elements)Enum.Parse(
                    m_gameElementsEnumType, elementStr);
                data.Value = value;
            }
            else if (m_gameElementsEnumType == typeof(XBoxOneElements))
            {
                GameControllerElementValue<XBoxOneElements> data =
                    (GameControllerElementValue<XBoxOneElements>)instance;
                data.Element = (XBoxOneElements)Enum.Parse(
                    m_gameElementsEnumType, elementStr);
                data.Value = value;
            }

            return instance;
        }

        /// <summary>
        /// Builds element data from a recorded GameControllerElements value. The enum-to-enum cast
        /// keeps the underlying number, so element number N becomes element N of the controller
        /// enum, whatever its name there.
        /// </summary>
        private object CreateGameControllerElementValue(
            GameControllerElements element, sbyte value)
        {
            object instance = CreateGameControllerElementValue();

            if (m_gameElementsEnumType == typeof(NintendoSwitchElements))
            {
                GameControllerElementValue<NintendoSwitchElements> data =
                    (GameControllerElementValue<NintendoSwitchElements>)instance;
                data.Element = (NintendoSwitchElements)element;
                data.Value = value;
            }
            else if (m_gameElementsEnumType == typeof(PlayStation3Elements))
            {
                GameControllerElementValue<PlayStation3Elements> data =
                    (GameControllerElementValue<PlayStation3Elements>)instance;
                data.Element = (PlayStation3Elements)element;
                data.Value = value;
            }
            else if (m_gameElementsEnumType == typeof(PlayStation4Elements))
            {
                GameControllerElementValue<PlayStation4Elements> data =
                    (GameControllerElementValue<PlayStation4Elements>)instance;
                data.Element = (PlayStation4Elements)element;
                data.Value = value;
            }
            else if (m_gameElementsEnumType == typeof(XBox360Elements))
            {
                GameControllerElementValue<XBox360Elements> data =
                    (GameControllerElementValue<XBox360Elements>)instance;
                data.Element = (XBox360Elements)element;
                data.Value = value;
            }
            else if (m_gameElementsEnumType == typeof(XBoxOneElements))
            {
                GameControllerElementValue<XBoxOneElements> data =
                    (GameControllerElementValue<XBoxOneElements>)instance;
                data.Element = (XBoxOneElements)element;
                data.Value = value;
            }

            return instance;
        }

        /// <summary>
        /// Gives a new, unset value of the right generic type. Callers cast the result to the same
        /// generic type that they test for, so the casts cannot fail for the five handled types.
        /// </summary>
        private object CreateGameControllerElementValue()
        {
            if (m_gameElementsEnumType == typeof(NintendoSwitchElements))
            {
                return new GameControllerElementValue<NintendoSwitchElements>();
            }
            else if (m_gameElementsEnumType == typeof(PlayStation3Elements))
            {
                return new GameControllerElementValue<PlayStation3Elements>();
            }
            else if (m_gameElementsEnumType == typeof(PlayStation4Elements))
            {
                return new GameControllerElementValue<PlayStation4Elements>();
            }
            else if (m_gameElementsEnumType == typeof(XBox360Elements))
            {
                return new GameControllerElementValue<XBox360Elements>();
            }
            else if (m_gameElementsEnumType == typeof(XBoxOneElements))
            {
                return new GameControllerElementValue<XBoxOneElements>();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Subscribing before the item is added lets its first IsSelected change reach the
        /// selection logic.
        /// </summary>
        private void AddComboInputItem(object inputData)
        {
            var item = new ComboInputItem(inputData);
            item.PropertyChanged += ComboInputItem_PropertyChanged;
            m_comboInputItemCollection.Add(item);
            RemoveAllButton.IsEnabled = true;

            // Appending can mean the selected item is no longer the last one; with one selected
            // item at index 0, MoveDown turns on once Count becomes 2, because 0 < 1.
            if (m_selectedItem != null)
            {
                UpdateMoveItemButtonEnabled();
            }
        }

        /// <summary>
        /// Unsubscribing stops a removed item from changing the selection later. m_selectedItem is
        /// not cleared here, so callers must reset it.
        /// </summary>
        private void RemoveComboInputItem(ComboInputItem item)
        {
            item.PropertyChanged -= ComboInputItem_PropertyChanged;
            m_comboInputItemCollection.Remove(item);

            if (m_comboInputItemCollection.Count <= 0)
            {
                RemoveAllButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Each item is unsubscribed before Clear runs, so cleared items can no longer reach the
        /// selection handler.
        /// </summary>
        private void RemoveAllComboInputItem()
        {
            foreach (var item in m_comboInputItemCollection)
            {
                item.PropertyChanged -= ComboInputItem_PropertyChanged;
            }
            m_comboInputItemCollection.Clear();

            if (m_comboInputItemCollection.Count <= 0)
            {
                RemoveAllButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Keeps a single selection. If ComboInputItem raises PropertyChanged from its setter, then
        /// clearing the previous item below re-enters this handler, which first sets m_selectedItem
        /// to null. The new item is then stored and the buttons are enabled again.
        /// </summary>
        private void ComboInputItem_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, "IsSelected",
                StringComparison.InvariantCulture) == 0)
            {
                ComboInputItem item = (sender as ComboInputItem);
                if (item != null)
                {
                    if (item.IsSelected)
                    {
                        if (m_selectedItem != null)
                        {
                            m_selectedItem.IsSelected = false;
                        }

                        m_selectedItem = item;
                        OnSelectionItemChanged();
                    }
                    else if (item == m_selectedItem)
                    {
                        m_selectedItem = null;
                        OnSelectionItemChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Brings the remove and move buttons into line with m_selectedItem; with no selection all
        /// three are disabled.
        /// </summary>
        private void OnSelectionItemChanged()
        {
            if (m_selectedItem != null)
            {
                RemoveButton.IsEnabled = true;
                UpdateMoveItemButtonEnabled();
            }
            else
            {
                MoveUpButton.IsEnabled = false;
                MoveDownButton.IsEnabled = false;
                RemoveButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// With three items, index 2 enables MoveUp only and index 0 enables MoveDown only, so the
        /// Move calls in the click handlers always get a valid target index.
        /// </summary>
        private void UpdateMoveItemButtonEnabled()
        {
            if (m_selectedItem != null)
            {
                var index = m_comboInputItemCollection.IndexOf(m_selectedItem);
                MoveUpButton.IsEnabled = (index > 0);
                MoveDownButton.IsEnabled =
                    (index < m_comboInputItemCollection.Count - 1);
            }
        }

        private void AddComboInputButton_Click(object sender, RoutedEventArgs e)
        {
            // Adds an unset element entry for the user to fill in. Accept skips it while its
            // Element is zero.
            AddComboInputItem(CreateGameControllerElementValue());
            e.Handled = true;
        }

        private void AddComboWaitButton_Click(object sender, RoutedEventArgs e)
        {
            // Adds a wait with the default WaitTime; Accept skips waits that are not greater than
            // zero.
            AddComboInputItem(new WaitTimeData());
            e.Handled = true;
        }

        private void CaptureStartButton_Click(object sender, RoutedEventArgs e)
        {
            // None means no capture element has been chosen, and recording is refused.
            GameControllerElements captureElement =
                (GameControllerElements)CaptureElementComboBox.SelectedValue;
            if (captureElement == GameControllerElements.None)
            {
                MessageBox.Show(this,
                    Properties.Resources.NoCaptureElementErrorMessage,
                    Properties.Resources.ApplicationName);
                return;
            }

            // An empty box means a threshold of 0. byte.Parse accepts only 0 to 255, so anything
            // else shows the error and leaves the state unchanged.
            byte analogThreshold = 0;
            if (!string.IsNullOrWhiteSpace(AnalogThresholdTextBox.Text))
            {
                try
                {
                    analogThreshold = byte.Parse(AnalogThresholdTextBox.Text);
                }
                catch
                {
                    MessageBox.Show(this,
                        Properties.Resources.InvalidThresholdMessage,
                        Properties.Resources.ApplicationName);
                    return;
                }
            }

            if (m_gameServiceClient == null)
            {
                try
                {
                    // The client is stored only after Initialize succeeds, so a failure leaves the
                    // field null and the next click tries again.
                    var gameServiceClient =
                        new ControllerInputRecordingServiceClient();
                    gameServiceClient.Initialize();
                    m_gameServiceClient = gameServiceClient;
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(
                        TraceEventType.Error, 0, ex.ToString());
                    MessageBox.Show(this,
                        Properties.Resources.ControllerInputRecordingStartErrorMessage,
                        Properties.Resources.ApplicationName);
                }
            }

            // Skipped when creation failed, since the error has already been shown.
            if (m_gameServiceClient != null)
            {
                try
                {
                    m_gameServiceClient.StartControllerInputRecording(
                        captureElement,
                        (GameControllerElements)AnalogElementComboBox.SelectedValue,
                        analogThreshold);
                    // Swapped only after the start succeeds. The finish button's visibility is
                    // what OnClosing reads to know that a recording is in progress.
                    CaptureStartButton.Visibility = Visibility.Hidden;
                    CaptureFinishButton.Visibility = Visibility.Visible;
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(
                        TraceEventType.Error, 0, ex.ToString());
                    MessageBox.Show(this,
                        Properties.Resources.ControllerInputRecordingStartErrorMessage,
                        Properties.Resources.ApplicationName);
                }
            }

            e.Handled = true;
        }

        private void CaptureFinishButton_Click(object sender, RoutedEventArgs e)
        {
            // Stays null if there is no client or if stopping fails, and in that case nothing is
            // added.
            ControllerInputRecordData[] recordData = null;

            if (m_gameServiceClient != null)
            {
                try
                {
                    recordData = m_gameServiceClient.StopControllerInputRecording();
                    // On failure the buttons are not swapped back, so the finish button stays
                    // visible and the stop can be tried again.
                    CaptureStartButton.Visibility = Visibility.Visible;
                    CaptureFinishButton.Visibility = Visibility.Hidden;
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(
                        TraceEventType.Error, 0, ex.ToString());
                    MessageBox.Show(this,
                        Properties.Resources.ControllerInputRecordingStopErrorMessage,
                        Properties.Resources.ApplicationName);
                }
            }

            if (recordData != null)
            {
                // Records are turned into items in the order they are returned, with a wait
                // inserted whenever the time stamp changes. Because the counter starts at 0, the
                // first record gets a leading wait equal to its own time stamp.
                int lastCaptureTime = 0;
                foreach (var recordItem in recordData)
                {
                    // For time stamps 0, 0, 150 and 400 this gives: element, element, wait 150,
                    // element, wait 250, element; records with the same time stamp get no wait
                    // between them.
                    if (recordItem.TimeStamp != lastCaptureTime)
                    {
                        var diffTime = (uint)(recordItem.TimeStamp - lastCaptureTime);
                        lastCaptureTime = recordItem.TimeStamp;

                        AddComboInputItem(new WaitTimeData()
                        {
                            WaitTime = diffTime
                        });
                    }

                    AddComboInputItem(
                        CreateGameControllerElementValue(
                            recordItem.Element, recordItem.Value));
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Runs only while MoveUp is enabled, that is, while index &gt; 0, so index - 1 is valid.
        /// The buttons are recomputed because the item's position has changed.
        /// </summary>
        private void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            var index = m_comboInputItemCollection.IndexOf(m_selectedItem);
            m_comboInputItemCollection.Move(index, index - 1);
            UpdateMoveItemButtonEnabled();
            e.Handled = true;
        }

        /// <summary>
        /// Runs only while index &lt; Count - 1, so index + 1 is valid.
        /// </summary>
        private void MoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            var index = m_comboInputItemCollection.IndexOf(m_selectedItem);
            m_comboInputItemCollection.Move(index, index + 1);
            UpdateMoveItemButtonEnabled();
            e.Handled = true;
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // Enabled only while an item is selected, so m_selectedItem is not null here.
            RemoveComboInputItem(m_selectedItem);
            m_selectedItem = null;
            OnSelectionItemChanged();
            e.Handled = true;
        }

        private void RemoveAllButton_Click(object sender, RoutedEventArgs e)
        {
            // The selection is cleared because the selected item is gone along with the rest.
            RemoveAllComboInputItem();
            m_selectedItem = null;
            OnSelectionItemChanged();
            e.Handled = true;
        }

        /// <summary>
        /// Null until Accept builds a non-empty string; if every item is skipped, it keeps its
        /// previous value.
        /// </summary>
        public string ComboInputsString
        {
            get;
            private set;
        }

        /// <summary>
        /// dynamic is used because the element data's generic argument depends on the controller
        /// type. Each kept command is followed by CommandSeparator, and the last separator is then
        /// removed.
        /// </summary>
        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            var comboInputsStr = new StringBuilder();

            foreach (dynamic comboInput in m_comboInputItemCollection)
            {
                if (comboInput.InputData is WaitTimeData)
                {
                    WaitTimeData waitData = (WaitTimeData)(comboInput.InputData);
                    // Zero-length waits are dropped, so a wait left at its default value adds
                    // nothing.
                    if (waitData.WaitTime > 0)
                    {
                        comboInputsStr.Append(GameComboKey.WaitCommandName);
                        comboInputsStr.Append(GameComboKey.CommandValueSeparator);
                        comboInputsStr.Append(waitData.WaitTime);
                        comboInputsStr.Append(GameComboKey.CommandSeparator);
                    }
                }
                else
                {
                    // Element entries equal to zero are dropped. With a wait of 0, an element
                    // named X with value 1, and a wait of 100, the text becomes X, value
                    // separator, 1, separator, Wait, value separator, 100.
                    if (comboInput.InputData.Element != 0)
                    {
                        comboInputsStr.Append(
                            comboInput.InputData.Element.ToString());
                        comboInputsStr.Append(GameComboKey.CommandValueSeparator);
                        comboInputsStr.Append(comboInput.InputData.Value);
                        comboInputsStr.Append(GameComboKey.CommandSeparator);
                    }
                }
            }

            // The check guards the Remove call against an empty builder. With nothing kept,
            // ComboInputsString is not set, yet DialogResult is still true.
            if (comboInputsStr.Length > 0)
            {
                comboInputsStr.Remove(comboInputsStr.Length - 1, 1);
                this.ComboInputsString = comboInputsStr.ToString();
            }

            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // ComboInputsString is left unchanged, so the caller should read it only after a true
            // result.
            this.DialogResult = false;
        }
    }
}
