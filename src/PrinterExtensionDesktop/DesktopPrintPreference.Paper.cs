/*
 * Builds and drives the paper and layout controls of the preference window. Combo boxes are filled
 * from the print-schema feature helpers or the capabilities XML, with items kept in option order,
 * so a combo index can later be used as an option index. Snapping methods pick media types and
 * input bins by partial name. The preview methods lay out the pages-per-sheet and booklet previews
 * from the orientation and direction combos. The two-sided check boxes are kept consistent with
 * the duplex combo and the driver's no-duplex paper lists.
 */
namespace PrinterExtensionDesktop
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Xml.Linq;
    using Vallania.PrinterExtension.Helpers;
    using Vallania.PrinterExtension.Types;

    public partial class DesktopPrintPreference : Window
    {
        #region Combos

        // one ComboBoxItem an option, in capabilities order: Tag = option name, Content = display name
        private void FillCombo(ComboBox combo, string featureName)
        {
            // A missing feature leaves the combo empty rather than failing.
            PrintSchemaFeatureHelper feature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == featureName);
            combo.Items.Clear();
            if (feature == null)
                return;
            foreach (IPrintSchemaOption option in feature.Options)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Tag = option.Name;
                item.Content = option.DisplayName;
                // the custom size keeps its place, so item and option indexes agree, but is not offered
                if (option.Name == "CustomMediaSize")
                {
                    item.Visibility = Visibility.Collapsed;
                    item.IsEnabled = false;
                }
                combo.Items.Add(item);
            }
            // IndexOf returns -1 when the selected option is not among the options, which leaves
            // the combo without a selection.
            combo.SelectedIndex = feature.Options.IndexOf(feature.SelectedOption);
        }

        private void InitPresentationDirection()
        {
            // The direction is a sub-feature nested inside DocumentNUp, in both the capabilities
            // and the ticket.
            XElement nupCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentNUp", psk));
            XElement nupTicket = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentNUp", psk));
            XElement directionCaps = nupCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PresentationDirection", psk));
            XElement directionTicket = nupTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PresentationDirection", psk));

            cboJobPresentationDirection.Items.Clear();
            cbo2UpLayout.Items.Clear();
            foreach (XElement option in directionCaps.Elements(psf + "Option"))
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Tag = option.Attribute("name").Value;
                item.Content = option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                cboJobPresentationDirection.Items.Add(item);
                // The ticket's option is matched by its full qualified name attribute. When the
                // ticket has no direction, nothing is selected here and the fallback below picks
                // item 0.
                if (directionTicket != null && directionTicket.Element(psf + "Option").Attribute("name").Value == option.Attribute("name").Value)
                    cboJobPresentationDirection.SelectedItem = item;
            }
            if (cboJobPresentationDirection.SelectedIndex < 0)
                cboJobPresentationDirection.SelectedIndex = 0;

            // two pages a sheet: left to right or right to left
            cbo2UpLayout.Items.Add(new ComboBoxItem { Content = ((ComboBoxItem)cboJobPresentationDirection.Items[0]).Content });
            // Direction items 0 and 2 supply the two-up labels, so this relies on the capabilities
            // listing at least three directions.
            cbo2UpLayout.Items.Add(new ComboBoxItem { Content = ((ComboBoxItem)cboJobPresentationDirection.Items[2]).Content });
            // Direction indexes 0 and 1 map to the first two-up item, 2 and 3 to the second. For
            // example, index 3 gives (3 / 2) & 1 = 1, which matches the right-to-left cases in
            // GetFrameNo.
            cbo2UpLayout.SelectedIndex = ((cboJobPresentationDirection.SelectedIndex / 2) & 1);
        }

        public void InitBinding(bool bFillCombos = true)
        {
            FillCombo(cboBookletLayout, "DocumentBinding");
            FillCombo(cboSCBookletLayout, "DocumentBinding");
            // The handler is attached only on the first fill; refilling with bFillCombos false
            // avoids adding the same handler twice.
            if (bFillCombos)
                cboBookletLayout.SelectionChanged += new SelectionChangedEventHandler(cboDocumentNUp_SelectionChanged);
        }

        /// <summary>
        /// Returns the index in cboShortcut whose Tag equals the Tag of cboMain's selection. With
        /// no selection, or no match, it returns cboShortcut.Items.Count, one past the last item.
        /// </summary>
        private int CompareComboboxItems(ComboBox cboShortcut, ComboBox cboMain)
        {
            ComboBoxItem selected = cboMain.SelectedItem as ComboBoxItem;
            int index = 0;
            for (; index < cboShortcut.Items.Count; index++)
            {
                if (selected != null && selected.Tag.Equals(((ComboBoxItem)cboShortcut.Items[index]).Tag))
                    break;
            }
            return index;
        }

        private string removeAmpersand(bool hotKey, string text)
        {
            // With hotKey, "&Size" becomes "_Size", the WPF access-key marker; without it, the
            // marker is dropped and "Size" is returned.
            return text.Replace("&", hotKey ? "_" : "");
        }

        /// <summary>
        /// Returns the text between the first start marker and the next end marker after it, or
        /// null when either is missing. For example, "a[b]c" with "[" and "]" gives "b".
        /// </summary>
        private string ExtractString(string text, string start, string end)
        {
            int startIndex = text.IndexOf(start);
            if (startIndex < 0)
                return null;
            startIndex += start.Length;
            int endIndex = text.IndexOf(end, startIndex);
            return (endIndex < 0) ? null : text.Substring(startIndex, endIndex - startIndex);
        }

        #endregion

        #region Snapping

        private void MediaTypeSnapping(string MediaTypeSnap)
        {
            PrintSchemaFeatureHelper MediaTypeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
            if (MediaTypeFeature != null && MediaTypeSnap != null)
            {
                // The loop does not stop at a match, so when several option names contain the
                // text, the last one is selected.
                for (int i = 0; i < MediaTypeFeature.Options.Count; i++)
                {
                    if (MediaTypeFeature.Options[i].Name.Contains(MediaTypeSnap))
                    {
                        MediaTypeFeature.SelectedOption = MediaTypeFeature.Options[i];
                        cboPageMediaType.SelectedIndex = i;
                    }
                }
            }
            // The media type may be on the no-duplex list, so the two-sided check box is
            // re-evaluated after each snap.
            enable_disable_PrintOnBothSides();
        }

        //Snapping function for Input Bin
        private void InputBinSnap(string InputBinSnapping)
        {
            PrintSchemaFeatureHelper EditorModeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");
            PrintSchemaFeatureHelper InputBinFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");

            if (InputBinFeature != null && InputBinSnapping != null)
            {
                int i = 0;
                // i counts through the raw XML options, and the same i indexes the feature helper
                // and the combo, so all three need the same order.
                foreach (XElement element in xlJobInputBinOptions)
                {
                    if (element.Attribute("name").Value.Contains(InputBinSnapping))
                    {
                        InputBinFeature.SelectedOption = InputBinFeature.Options[i];
                        cboDocumentInputBin.SelectedIndex = i;
                    }
                    i++;
                }

                // Runs only when a bin was requested, and then always chooses the first
                // JobTouchByUser option.
                EditorModeFeature.SelectedOption = EditorModeFeature.Options[0];
            }
        }

        #endregion

        #region Paper Dimensions

        private bool IsEnvelopeSize(IPrintSchemaPageMediaSizeOption size)
        {
            return size.Name.Contains("Envelope");
        }

        private bool IsInchSize(IPrintSchemaPageMediaSizeOption size)
        {
            return size.Name.StartsWith("NorthAmerica");
        }

        private void txtPaperDim_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switchPaperDim(txtPaperDim);
        }

        private void txtSCPaperDim_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switchPaperDim(txtSCPaperDim);
        }

        // show the paper dimensions in the other unit, mm or inches
        private void switchPaperDim(TextBlock txtDim)
        {
            // The Tag holds the unit shown now; a click switches to the other unit.
            IPrintSchemaPageMediaSizeOption selected = (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];
            string inches = GPDStrings.LoadString(true, "IDS_INCHES");
            if (inches.Equals(txtDim.Tag))
            {
                txtDim.Tag = GPDStrings.LoadString(true, "IDS_MM");
                // Microns divided by 1000 give mm, and "##.##" drops trailing zeros. For example,
                // 210000 x 297000 microns shows "210 x 297".
                txtDim.Text = string.Format("{0:##.##}", selected.WidthInMicrons / 1000d) + " x " + string.Format("{0:##.##}", selected.HeightInMicrons / 1000d) + " " + txtDim.Tag;
            }
            else
            {
                txtDim.Tag = inches;
                // 25400 microns make one inch, so 210000 microns shows as 8.268 with "##.0##".
                txtDim.Text = string.Format("{0:##.0##}", selected.WidthInMicrons / 25400d) + " x " + string.Format("{0:##.0##}", selected.HeightInMicrons / 25400d) + " " + inches;
            }
        }

        #endregion

        #region Preview

        private bool IsPortraitLayout()
        {
            return rdoPortrait.IsChecked == true;
        }

        private void cboDocumentNUp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            adjustLayoutGrids();
        }

        private void chkNUpBorders_Checked(object sender, RoutedEventArgs e)
        {
            adjustLayoutGrids();
        }

        private void chkNUpBorders_Unchecked(object sender, RoutedEventArgs e)
        {
            adjustLayoutGrids();
        }

        // one cell a page, in the rows and columns that the pages per sheet and orientation give
        private void adjustNUpGrid()
        {
            uint pages = ((IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem).PagesPerSheet;
            // Finds the largest divisor of pages that is at most its square root. For 6 pages, the
            // square root 2.44 truncates to 2 and 6 % 2 == 0, so the split is 2 x 3. For 8 pages
            // it is 2 x 4. For 2 pages the square root truncates to 1, giving 1 x 2.
            int small = (int)Math.Sqrt(pages);
            while (pages % small != 0)
                small--;
            int large = (int)pages / small;
            // Portrait puts the larger count on the rows, so 6 pages on portrait paper become 3
            // rows of 2.
            int rows = IsPortraitLayout() ? large : small;
            int cols = IsPortraitLayout() ? small : large;

            // Children and definitions are cleared first, so repeated calls rebuild the grid
            // instead of adding to it.
            NUpGrid.Children.Clear();
            NUpGrid.RowDefinitions.Clear();
            NUpGrid.ColumnDefinitions.Clear();
            for (int r = 0; r < rows; r++)
                NUpGrid.RowDefinitions.Add(new RowDefinition());
            for (int c = 0; c < cols; c++)
                NUpGrid.ColumnDefinitions.Add(new ColumnDefinition());
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    Border cell = new Border();
                    cell.BorderBrush = Brushes.Black;
                    cell.BorderThickness = new Thickness(chkNUpBorders.IsChecked == true ? 1 : 0);
                    cell.Margin = new Thickness(2);
                    Grid.SetRow(cell, r);
                    Grid.SetColumn(cell, c);
                    NUpGrid.Children.Add(cell);
                }
            }

            // Two-up has its own left/right combo; the four-way direction combo only appears above
            // two pages a sheet.
            cbo2UpLayout.Visibility = (pages == 2) ? Visibility.Visible : Visibility.Collapsed;
            cboJobPresentationDirection.Visibility = (pages > 2) ? Visibility.Visible : Visibility.Collapsed;

            // The font size for the frame numbers is scaled from the preview height and a
            // per-page-count factor.
            MarkFrameNo(100 * boundingBorder.Height / (pageGrid.Height * NUpFontSizeFactor(pages)));
        }

        // page number of a cell in the order of cboJobPresentationDirection
        private int GetFrameNo(int r, int c, int row, int col)
        {
            // row and col are the grid's row and column counts. For example, in a 2 x 3 grid with
            // case 2, cell (0,0) gets 0*3 + (3-1-0) + 1 = 3, so numbering starts at the top right.
            switch (cboJobPresentationDirection.SelectedIndex)
            {
                case 1: // bottom, then right
                    return c * row + r + 1;
                case 2: // left, then bottom
                    return r * col + (col - 1 - c) + 1;
                case 3: // bottom, then left
                    return (col - 1 - c) * row + r + 1;
                default: // right, then bottom
                    return r * col + c + 1;
            }
        }

        // two pages a sheet: side by side on a portrait sheet, one over the other on a landscape one
        private void adjustBookletGrid()
        {
            bool portrait = IsPortraitLayout();
            // The JapaneseBooklet binding numbers pages right to left, so the left half shows "2".
            bool rightBinding = ((ComboBoxItem)cboBookletLayout.SelectedItem).Tag.ToString() == "JapaneseBooklet";
            Visibility sideBySide = portrait ? Visibility.Visible : Visibility.Hidden;
            Visibility stacked = portrait ? Visibility.Hidden : Visibility.Visible;

            // Only one of the two layouts is visible. The other is Hidden rather than Collapsed,
            // so it keeps its space in the layout.
            txtBookletLeft.Visibility = gridBookletLeft.Visibility = txtBookletRight.Visibility = gridBookletRight.Visibility = dashBookletVertical.Visibility = sideBySide;
            txtBookletUp.Visibility = gridBookletUp.Visibility = txtBookletDown.Visibility = gridBookletDown.Visibility = dashBookletHorizontal.Visibility = stacked;
            txtBookletLeft.Text = rightBinding ? "2" : "1";
            txtBookletRight.Text = rightBinding ? "1" : "2";
            txtBookletUp.Text = "1";
            txtBookletDown.Text = "2";

            double halfWidth = bookletGrid.Width / 2;
            double halfHeight = bookletGrid.Height / 2;
            txtBookletLeft.HorizontalAlignment = gridBookletLeft.HorizontalAlignment = HorizontalAlignment.Left;
            txtBookletRight.HorizontalAlignment = gridBookletRight.HorizontalAlignment = HorizontalAlignment.Right;
            txtBookletUp.VerticalAlignment = gridBookletUp.VerticalAlignment = VerticalAlignment.Top;
            txtBookletDown.VerticalAlignment = gridBookletDown.VerticalAlignment = VerticalAlignment.Bottom;
            gridBookletLeft.Width = gridBookletRight.Width = txtBookletLeft.Width = txtBookletRight.Width = halfWidth;
            gridBookletUp.Height = gridBookletDown.Height = txtBookletUp.Height = txtBookletDown.Height = halfHeight;
            foreach (TextBlock page in new TextBlock[] { txtBookletLeft, txtBookletRight, txtBookletUp, txtBookletDown })
            {
                page.TextAlignment = TextAlignment.Center;
                // The page numbers are a quarter of the half height, with a floor of 1 so the font
                // size never drops to zero.
                page.FontSize = Math.Max(halfHeight / 4, 1);
            }

            foreach (Line dash in new Line[] { dashBookletVertical, dashBookletHorizontal })
            {
                dash.Stroke = Brushes.Black;
                dash.StrokeDashArray = new DoubleCollection(new double[] { 4, 2 });
            }
            // The dashed lines split the preview through its centre: vertical for the side-by-side
            // layout, horizontal for the stacked one.
            dashBookletVertical.X1 = dashBookletVertical.X2 = halfWidth;
            dashBookletVertical.Y1 = 0;
            dashBookletVertical.Y2 = bookletGrid.Height;
            dashBookletHorizontal.Y1 = dashBookletHorizontal.Y2 = halfHeight;
            dashBookletHorizontal.X1 = 0;
            dashBookletHorizontal.X2 = bookletGrid.Width;
        }

        private void mark_unmark_listSpecialPages()
        {
            // List item i is marked when special page i has a media type. The order is front
            // cover, back cover, blank inserts, printed inserts, and it must match the order of
            // listSpecialPages' items.
            string[] mediaTypes = new string[] { FrontCoverMediaType, BackCoverMediaType, InsertsEmptyMediaType, InsertsPrintMediaType };
            for (int i = 0; i < listSpecialPages.Items.Count; i++)
                ((ListBoxItem)listSpecialPages.Items[i]).IsSelected = (mediaTypes[i] != null);
        }

        #endregion

        #region Print On Both Sides

        // the duplex combo follows the two check boxes
        private void chkPrintOnBothSides_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // Combo index 0 is one-sided, 1 is two-sided without flipping, and 2 is two-sided
            // flipped on the short side.
            if (chkPrintOnBothSides.IsChecked != true)
                cboPrintOnBothSides.SelectedIndex = 0;
            else
                cboPrintOnBothSides.SelectedIndex = (chkFlipPagesUp.IsChecked == true) ? 2 : 1;
            changeDuplexDisplay();
            adjustLayoutGrids();
        }

        private void chkFlipPagesUp_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // Both check boxes feed the same combo value, so a change to either one recomputes it
            // in full.
            chkPrintOnBothSides_CheckedUnchecked(sender, e);
        }

        private void changeDuplexDisplay()
        {
            chkFlipPagesUp.IsEnabled = (chkPrintOnBothSides.IsChecked == true);
            // without a duplex unit the user turns the pages over
            txtManualDuplex.Visibility = (chkPrintOnBothSides.IsChecked == true && duplexInstalled != "Installed") ? Visibility.Visible : Visibility.Collapsed;
        }

        // no two-sided printing on the driver's no-duplex paper sizes and types
        private void enable_disable_PrintOnBothSides()
        {
            ComboBoxItem size = cboPageMediaSize.SelectedItem as ComboBoxItem;
            ComboBoxItem type = cboPageMediaType.SelectedItem as ComboBoxItem;
            // Tags are compared as whole entries of the ';'-separated lists, so "A4" does not
            // block "A4Extra".
            bool allowed = !(size != null && noDuplexPaperSize.Split(';').Contains(size.Tag.ToString())) &&
                           !(type != null && noDuplexPaperType.Split(';').Contains(type.Tag.ToString()));

            chkPrintOnBothSides.IsEnabled = allowed;
            if (!allowed)
                chkPrintOnBothSides.IsChecked = false;
        }

        #endregion

        #region Zoom

        private void edZoom_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                edZoom_LostFocus(sender, e);
        }

        private void edZoom_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text that is not all digits is marked handled, so it never reaches the box;
            // pasted text does not go through this event.
            e.Handled = !e.Text.All(char.IsDigit);
        }

        #endregion
    }
}
