/*
 * Runs the printing-preferences window: on load it reads the displayed print ticket and its
 * capabilities as XML, builds a PrintSchemaHelper over the ticket, fills the combos and radio
 * buttons from the ticket's features, and only then hooks the change handlers. OK writes the
 * controls back into the ticket and validates it asynchronously. A clean result is committed; a
 * conflicting one is shown through the hidden combos and HandleTicketConstraints. Closing the
 * window without a completed request cancels it. All visible text, tooltips and conflict labels
 * come from the GPDStrings table.
 */
namespace PrinterExtensionDesktop
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml.Linq;
    using Vallania.PrinterExtension.Helpers;
    using Vallania.PrinterExtension.Types;

    public partial class DesktopPrintPreference : Window
    {
        #region Window

        /// <summary>
        /// Order matters here: strings first, then the ticket and capabilities XML, because
        /// getCapsOptions and FillCombo read xlTicket, xlCaps and PrintSchemaHelperSource; the
        /// SelectionChanged and Checked handlers are added only after every control holds its
        /// initial value.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitLayoutStrings();

            // The using block disposes the stream once XElement.Load has read the whole document;
            // the same holds for the capabilities stream below.
            using (Stream ticketReadStream = displayedPrintTicket.GetReadStream())
            {
                xlTicket = XElement.Load(ticketReadStream);
            }
            using (Stream capsReadStream = displayedPrintTicket.GetCapabilities().GetReadStream())
            {
                xlCaps = XElement.Load(capsReadStream);
            }
            PrintSchemaHelperSource = new PrintSchemaHelper(displayedPrintTicket);
            // Find gives null when no feature has this name, and the WidthBase line dereferences
            // the result, so the ticket must carry PageMediaSize.
            PageMediaSizeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaSize");

            xlPageMediaSizeOptions = getCapsOptions("PageMediaSize", psk);
            xlPrintQualityOptions = getCapsOptions("PageOutputQuality", psk);
            xlJobInputBinOptions = getCapsOptions("JobInputBin", psk);
            xlBorderlessOptions = getCapsOptions("PageBorderless", psk);
            // Takes the longer side of every media size, in microns, and the largest over all
            // sizes, then divides by 100 in integer arithmetic since the values are uint; e.g. a
            // largest option of 210000 by 297000 gives 297000 / 100 = 2970. Cast throws if an
            // option is not a page-media-size option, and Max throws on an empty list.
            WidthBase = PageMediaSizeFeature.Options.Cast<IPrintSchemaPageMediaSizeOption>().Max(size => Math.Max(size.WidthInMicrons, size.HeightInMicrons)) / 100;

            checkTintTesting();
            checkDuplexUnit();

            // Paper/Quality and shortcut pane
            FillCombo(cboPageMediaSize, "PageMediaSize");
            FillCombo(cboPageMediaType, "PageMediaType");
            FillCombo(cboSCPageMediaType, "PageMediaType");
            FillCombo(cboBorderless, "PageBorderless");
            FillCombo(cboSCBorderless, "PageBorderless");
            FillCombo(cboResolution, "PageOutputQuality");
            FillCombo(cboSCResolution, "PageOutputQuality");
            FillCombo(cboPrintInGrayscale, "PageOutputColor");
            FillCombo(cboSCColor, "PageOutputColor");
            FillCombo(cboDocumentInputBin, "JobInputBin");
            FillCombo(cboPagestoprint, "DocumentPageRanges");

            // Layout
            PrintSchemaFeatureHelper nupFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentNUp");
            // Both pages-per-sheet combos share one options list and start on the ticket's
            // selected option.
            cboDocumentNUp.ItemsSource = cboSCDocumentNUp.ItemsSource = nupFeature.Options;
            cboDocumentNUp.DisplayMemberPath = cboSCDocumentNUp.DisplayMemberPath = cboPagePoster.DisplayMemberPath = "DisplayName";
            cboDocumentNUp.SelectedItem = cboSCDocumentNUp.SelectedItem = nupFeature.SelectedOption;
            InitPresentationDirection();

            InitPrintingShortcuts();
            AddPSPaperSizes(cboSCPageMediaSize);
            InitBinding(true);
            // sizes the preview, which the other settings redraw
            InitPageScaling(true);

            PrintSchemaFeatureHelper orientationFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageOrientation");
            // Reads the orientation from the option's position: an odd index checks landscape, an
            // even one portrait, and index 2 or more checks rotate. E.g. index 3 gives landscape
            // plus rotate, index 0 portrait without rotate. If the selected option is not in the
            // list, IndexOf gives -1; -1 % 2 is -1 in C#, so neither portrait nor landscape is
            // checked, and no-rotate is.
            int orientation = orientationFeature.Options.IndexOf(orientationFeature.SelectedOption);
            rdoLandscape.IsChecked = (orientation % 2 == 1);
            rdoPortrait.IsChecked = (orientation % 2 == 0);
            rdoRotate.IsChecked = (orientation >= 2);
            rdoNoRotate.IsChecked = (orientation < 2);

            InitDuplex();
            InitPoster();
            InitInvisibleCombo();
            InitJobStorageMode();
            // Each check box mirrors a hidden combo: index 0 means off, any later index on.
            chkPrintOnBothSides.IsChecked = (cboPrintOnBothSides.SelectedIndex > 0);
            chkNUpBorders.IsChecked = (cboNupBorders.SelectedIndex > 0);
            chkMaxDPI.IsChecked = (cboDummyMaxdpi.SelectedIndex > 0);

            cboPageMediaSize.SelectionChanged += new SelectionChangedEventHandler(cboPageMediaSize_SelectionChanged);
            cboPrintInGrayscale.SelectionChanged += new SelectionChangedEventHandler(cboPrintInGrayscale_SelectionChanged);
            cboDocumentNUp.SelectionChanged += new SelectionChangedEventHandler(cboDocumentNUp_SelectionChanged);
            cboSCDocumentNUp.SelectionChanged += new SelectionChangedEventHandler(cboSCDocumentNUp_SelectionChanged);
            cbo2UpLayout.SelectionChanged += new SelectionChangedEventHandler(cbo2UpLayout_SelectionChanged);
            cboJobPresentationDirection.SelectionChanged += new SelectionChangedEventHandler(cboJobPresentationDirection_SelectionChanged);
            rdoRotate.Checked += new RoutedEventHandler(rdoRotate_Checked);
            rdoNoRotate.Checked += new RoutedEventHandler(rdoNoRotate_Checked);
            btnSettingsSaveAs.Click += new RoutedEventHandler(btnSettingsSaveAs_Click);
            listPrintingShortcuts.SelectionChanged += new SelectionChangedEventHandler(listPrintingShortcuts_SelectionChanged);

            // The handlers were not subscribed when these initial states were set, so they are run
            // once by hand; they must therefore accept null sender and arguments.
            if (rdoRotate.IsChecked == true)
                rdoRotate_Checked(null, null);
            cboPrintInGrayscale_SelectionChanged(null, null);
            // The shortcut tab shows the same paper dimensions as the paper tab, Tag and Text
            // alike.
            txtSCPaperDim.Tag = txtPaperDim.Tag;
            txtSCPaperDim.Text = txtPaperDim.Text;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // once the user works in the window it no longer stays over the other windows
            this.Topmost = false;
        }

        /// <summary>
        /// requestCompleted lets Cancel reach the request at most once, and not at all if the flag
        /// was set before the window closed.
        /// </summary>
        private void DesktopPrintPreference_Closing(object sender, CancelEventArgs e)
        {
            if (!requestCompleted)
            {
                requestCompleted = true;
                printerExtensionEventArgs.Request.Cancel(E_ABORT, "The user cancelled the printing preferences.");
            }
        }

        /// <summary>
        /// 0x80004004 is above int.MaxValue, so unchecked is needed to store it as the negative int
        /// HRESULT that Cancel takes.
        /// </summary>
        private const int E_ABORT = unchecked((int)0x80004004);

        /// <summary>
        /// OK is disabled before validation starts so that a second click cannot start another
        /// validation while one is running. CollectSettings must run first, since ValidateAsync
        /// works on the ticket's XML as it stands when the operation runs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == OkButton)
            {
                OkButton.IsEnabled = false;
                CollectSettings(true);
                this.ValidationModalDialog.Completed += PrintTicketValidateCompleted;
                this.ValidationModalDialog.StartAsyncOperation(displayedPrintTicket.ValidateAsync());
            }
            else
            {
                // closing cancels the request
                CloseWindow();
            }
        }

        private void PrintTicketValidateCompleted(object sender, PrintSchemaAsyncOperationEventArgs e)
        {
            // e.Ticket is the validated copy; only that copy is committed, and the handler is
            // detached only on this path.
            if (!e.Conflict)
            {
                this.ValidationModalDialog.Completed -= PrintTicketValidateCompleted;
                this.CommitPrintTicketAsync(e.Ticket);
            }
            else
            {
                // the invisible combos show the settings that conflict
                InitInvisibleCombo();
                // InitInvisibleCombo runs first, so this copy of the visible pages-per-sheet index
                // is not overwritten by it.
                cboDummyNup.SelectedIndex = cboDocumentNUp.SelectedIndex;
                this.HandleTicketConstraints(e.Ticket);
            }
        }

        /// <summary>
        /// BeginInvoke defers Close until the current handler has returned; Close then raises
        /// Closing, which cancels the request unless it was already completed.
        /// </summary>
        private void CloseWindow()
        {
            this.Dispatcher.BeginInvoke(new Action(this.Close));
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // selections of the combos inside the tabs bubble up to here
            if (e.OriginalSource != sender || !this.IsLoaded)
                return;

            // the preview follows the settings of the tab the user leaves
            adjustPaperDim();
        }

        /// <summary>
        /// ShowDialog returns a nullable bool: only true saves; Cancel or closing the dialog leaves
        /// everything as it is. The filter string is loaded with its '&amp;' marks dropped.
        /// </summary>
        private void btnSettingsSaveAs_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = GPDStrings.LoadString(false, "IDS_SAVE_AS_FILTER");
            if (dialog.ShowDialog(this) == true)
                saveSettings(dialog.FileName);
        }

        #endregion

        #region Strings, Names and Help

        /// <summary>
        /// Content of buttons, labels and check boxes is loaded with hotKey true, so '&amp;'
        /// becomes the WPF access-key '_'; headers, text blocks and tags drop the mark. An id
        /// missing from the table shows as the id itself.
        /// </summary>
        private void InitLayoutStrings()
        {
            this.Title = GPDStrings.LoadString(false, "IDS_PRINTING_PREFERENCES");
            ShortCutsTab.Header = GPDStrings.LoadString(true, "IDS_TAB_SHORTCUTS");
            PaperTab.Header = GPDStrings.LoadString(true, "IDS_TAB_PAPER_QUALITY");
            LayoutTab.Header = GPDStrings.LoadString(true, "IDS_TAB_LAYOUT");
            AdvancedTab.Header = GPDStrings.LoadString(true, "IDS_TAB_ADVANCED");
            OtherTab.Header = GPDStrings.LoadString(true, "IDS_TAB_OTHER");

            lblPrintingShortcutsDesc.Text = GPDStrings.LoadString(false, "IDS_PS_DESCRIPTION");
            lblPrintingShortcuts.Content = GPDStrings.LoadString(true, "IDS_PRINTING_SHORTCUTS_COL");
            btnSettingsSaveAs.Content = GPDStrings.LoadString(true, "IDS_SAVE_AS");
            btnSettingsDelete.Content = GPDStrings.LoadString(true, "IDS_DELETE");
            btnSettingsReset.Content = GPDStrings.LoadString(true, "IDS_RESET");
            lblSCBorderless.Content = GPDStrings.LoadString(true, "IDS_BORDERLESS_COL");
            lblSCPaperType.Content = lblPaperType.Content = GPDStrings.LoadString(true, "IDS_PAPER_TYPE_COL");
            lblSCPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_PRINT_ON_BOTH_SIDES_COL");
            lblSCPagesPerSheet.Content = lblPagesPerSheet.Content = GPDStrings.LoadString(true, "IDS_PAGES_PER_SHEET_COL");
            lblSCRGBColor.Content = GPDStrings.LoadString(true, "IDS_RGB_COLOR_COL");
            lblSCPrintQuality.Content = GPDStrings.LoadString(true, "IDS_PRINT_QUALITY_COL");
            lblSCColor.Content = lblPrintInGrayscale.Content = GPDStrings.LoadString(true, "IDS_PRINT_IN_GRAYSCALE_COL");

            groupPaperOptions.Header = GPDStrings.LoadString(false, "IDS_GB_PAPER_OPTIONS");
            lblMediaSize.Content = GPDStrings.LoadString(true, "IDS_PAGE_SIZE_COL_HK");
            btnCustomSizes.Content = GPDStrings.LoadString(true, "IDS_CUSTOM");
            lblInputBin.Content = GPDStrings.LoadString(true, "IDS_PAPER_SOURCE_COL");
            groupBorderless.Header = GPDStrings.LoadString(false, "IDS_GB_BORDERLESS");
            groupPrintQuality.Header = GPDStrings.LoadString(false, "IDS_GB_PRINT_QUALITY");
            groupColorOptions.Header = GPDStrings.LoadString(false, "IDS_GB_COLOR");

            groupDocumentOptions.Header = GPDStrings.LoadString(false, "IDS_GB_DOCUMENT_OPTIONS");
            chkPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_PRINT_ON_BOTH_SIDES");
            chkNUpBorders.Content = GPDStrings.LoadString(true, "IDS_PAGEBORDERS");
            txtNUpLayout.Content = GPDStrings.LoadString(true, "IDS_PAGES_PER_SHEET_LAYOUT_COL");
            groupOrientationTextBlock.Text = GPDStrings.LoadString(false, "IDS_GB_ORIENTATION");
            rdoPortrait.Content = GPDStrings.LoadString(true, "IDS_PORTRAIT");
            rdoLandscape.Content = GPDStrings.LoadString(true, "IDS_LANDSCAPE");
            rdoNoRotate.Content = GPDStrings.LoadString(true, "IDS_NO_ROTATE");
            rdoRotate.Content = GPDStrings.LoadString(true, "IDS_ROTATE_180");

            groupAdvanced.Header = GPDStrings.LoadString(false, "IDS_GB_ADVANCED");
            chkRLT.Content = GPDStrings.LoadString(true, "IDS_REAL_LIFE_TECH");
            chkReverse.Content = GPDStrings.LoadString(true, "IDS_REVERSE_ORDER");
            chkBlackText.Content = GPDStrings.LoadString(true, "IDS_BLACK_TEXT");
            chkMaxDPI.Content = GPDStrings.LoadString(true, "IDS_MAXDPI");
            LblPagestoprint.Content = GPDStrings.LoadString(true, "IDS_PAGES_TO_PRINT");
            LblPreserveLayout.Content = GPDStrings.LoadString(true, "IDS_PRESERVE_LAYOUT_COL");
            LblTintTesting.Content = GPDStrings.LoadString(true, "IDS_TINT_TESTING_COL");
            LblRasterCompression.Content = GPDStrings.LoadString(true, "IDS_RASTER_COMPRESSION_COL");

            AboutButton.Content = GPDStrings.LoadString(true, "IDS_ABOUT");
            OkButton.Content = GPDStrings.LoadString(true, "IDS_OK");
            CancelButton.Content = GPDStrings.LoadString(true, "IDS_CANCEL");
            txtPreviewCaption.Text = GPDStrings.LoadString(false, "IDS_PREVIEW_CAPTION");
            txtManualDuplex.Text = GPDStrings.LoadString(false, "IDS_MANUAL_DUPLEX");
            // Each list item takes the string whose id ends in its index: item 0 gets
            // IDS_SPECIAL_PAGES_0, item 1 IDS_SPECIAL_PAGES_1, and so on.
            for (int i = 0; i < listSpecialPages.Items.Count; i++)
                ((ListBoxItem)listSpecialPages.Items[i]).Content = GPDStrings.LoadString(false, "IDS_SPECIAL_PAGES_" + i);

            // labels of the combos that the conflict message names
            cboPageMediaSize.Tag = GPDStrings.LoadString(false, "IDS_PAGE_SIZE_COL_HK");
            cboPageMediaType.Tag = GPDStrings.LoadString(false, "IDS_PAPER_TYPE_COL");
            cboBorderless.Tag = GPDStrings.LoadString(false, "IDS_BORDERLESS_COL");
            cboPrintInGrayscale.Tag = GPDStrings.LoadString(false, "IDS_PRINT_IN_GRAYSCALE_COL");
            cboDocumentInputBin.Tag = GPDStrings.LoadString(false, "IDS_PAPER_SOURCE_COL");
            cboBookletLayout.Tag = GPDStrings.LoadString(false, "IDS_BOOKLET_PRINTING_SUI");

            // every TT_ text block is a tooltip, and every combo can be found by its name
            NameScope.SetNameScope(this, new NameScope());
            // Reflection reads the non-public instance fields of the window's runtime type. A
            // field TT_Xyz gets the string IDS_TT_XYZ, and the cast throws if such a field does
            // not hold a TextBlock. Each ComboBox field is registered under its own field name in
            // the new name scope.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.Name.StartsWith("TT_"))
                    ((TextBlock)field.GetValue(this)).Text = GPDStrings.LoadString(false, "IDS_" + field.Name.ToUpperInvariant());
                else if (field.FieldType == typeof(ComboBox))
                    this.RegisterName(field.Name, field.GetValue(this));
            }

            // controls whose features this driver does not have
            chkRLT.Visibility = chkReverse.Visibility = chkBlackText.Visibility =
                LblPreserveLayout.Visibility = cboPreserveLayout.Visibility =
                LblTintTesting.Visibility = cboTintTesting.Visibility =
                LblRasterCompression.Visibility = cboRasterCompression.Visibility =
                lblSCRGBColor.Visibility = cboSCRGBColor.Visibility =
                cboDummyNup.Visibility = cboDummyptop.Visibility = cboDummyMaxdpi.Visibility =
                cboDummyResolution.Visibility = cboNupBorders.Visibility = cboPrintOnBothSides.Visibility = Visibility.Collapsed;
        }

        // a control's help is its tooltip
        private void HtmlHelp_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A right click opens the control's tooltip; it stays open until something closes it.
            openToolTip(sender as FrameworkElement, true);
        }

        /// <summary>
        /// Only F1 is handled; other keys pass on to the control.
        /// </summary>
        private void HtmlHelp_F1KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                openToolTip(sender as FrameworkElement, true);
                e.Handled = true;
            }
        }

        private void showToolTip(object sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue is unboxed to bool, so this handler only fits changes of boolean
            // properties: true opens the tooltip, false closes it.
            openToolTip(sender as FrameworkElement, (bool)e.NewValue);
        }

        /// <summary>
        /// Does nothing for a null element or one without a tooltip. Plain tooltip content, such as
        /// a string, is wrapped once in a ToolTip and stored back, so later calls reuse the same
        /// instance. PlacementTarget anchors it to the control, and IsOpen opens or closes it
        /// directly.
        /// </summary>
        private void openToolTip(FrameworkElement element, bool open)
        {
            if (element == null || element.ToolTip == null)
                return;

            ToolTip toolTip = element.ToolTip as ToolTip;
            if (toolTip == null)
            {
                toolTip = new ToolTip();
                toolTip.Content = element.ToolTip;
                element.ToolTip = toolTip;
            }
            toolTip.PlacementTarget = element;
            toolTip.IsOpen = open;
        }

        #endregion
    }
}
