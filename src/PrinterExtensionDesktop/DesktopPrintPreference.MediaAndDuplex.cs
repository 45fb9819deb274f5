/*
 * Keeps the paper-size, color and duplex controls of the preferences window in step with the
 * driver's print schema features and with the shortcut pane. Picking a paper size refreshes the
 * preview and its dimension text, copies the choice into the shortcut pane, and then runs
 * snapping. Snapping reads a per-size feature whose selected option name packs media type, input
 * bin, quality and borderless values, and applies each one to its feature and combo box. The
 * shortcut-pane combo boxes are rebuilt from the capabilities XML, optionally filtered by lists
 * held on the feature named after the selected shortcut, with their SelectionChanged handlers
 * reattached before the initial index is set. InitDuplex fills the duplex controls, reads the
 * no-duplex size and type from the driver property bag, and then refreshes the duplex display; two
 * helpers read queue config values and fall back to defaults when the read throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Vallania.PrinterExtension;
using Vallania.PrinterExtension.Helpers;
using Vallania.PrinterExtension.Types;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Media;

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// The printing-preferences window, its layout built in code
    /// </summary>
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        #region Snapping Function with GPD Name
        //Snapping function for Borderless
        private void BorderlessSnap(string BorderlessSnapping)
        {
            // The only caller, Snapping, has already found this feature non-null before calling
            // in, and it is reset to its first option once a snapping value has been applied.
            PrintSchemaFeatureHelper EditorModeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");
            // The page feature and its job-level "Prev" twin are both indexed by the same position
            // i as xlBorderlessOptions, so all three must list options in the same order.
            PrintSchemaFeatureHelper borderlessFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageBorderless");
            PrintSchemaFeatureHelper borderlessPrevFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobBorderlessPrev");

            if (borderlessFeature != null && borderlessPrevFeature != null)
            {
                if (BorderlessSnapping != null)
                {
                    int i = 0;
                    string str1;

                    // Every option whose name contains the snapping text gets selected in turn, so
                    // with several matches the last one wins; with no match the features and combo
                    // box keep their current selection.
                    foreach (XElement element in xlBorderlessOptions)
                    {
                        str1 = element.Attribute("name").Value;

                        if (str1.Contains(BorderlessSnapping))
                        {
                            borderlessPrevFeature.SelectedOption = borderlessPrevFeature.Options[i];
                            borderlessFeature.SelectedOption = borderlessFeature.Options[i];
                            cboBorderless.SelectedIndex = i;
                        }

                        i++;
                    }

                    // Runs whenever the snapping text is non-null, even if no option matched.
                    EditorModeFeature.SelectedOption = EditorModeFeature.Options[0];
                }
            }
        }

        //Snapping function for Print Quality
        private void PrintQualitySnap(string PQsnapping)
        {
            PrintSchemaFeatureHelper EditorModeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");
            PrintSchemaFeatureHelper qualityFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageOutputQuality");
            PrintSchemaFeatureHelper qualityPrevFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobOutputQualityPrev");

            // Works like BorderlessSnap, but over xlPrintQualityOptions, the two quality features
            // and cboResolution, all sharing one option index.
            if (qualityFeature != null && qualityPrevFeature != null)
            {
      
                if (PQsnapping != null)
                {
                    int i = 0;
                    string str1;

                    foreach (XElement element in xlPrintQualityOptions)
                    {
                        str1 = element.Attribute("name").Value;

                        if (str1.Contains(PQsnapping))
                        {
                            qualityPrevFeature.SelectedOption = qualityPrevFeature.Options[i];
                            qualityFeature.SelectedOption = qualityFeature.Options[i];
                            cboResolution.SelectedIndex = i;
                        }

                        i++;
                    }

                    // As in BorderlessSnap, JobTouchByUser returns to its first option after the
                    // loop, whether or not anything matched.
                    EditorModeFeature.SelectedOption = EditorModeFeature.Options[0];
                }
            }

        }

        // Snapping funtion for all print settings for given Media Size
        private void Snapping(ComboBox MediaSizeComboBox)
        {
            PrintSchemaFeatureHelper EditorModeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");
            PrintSchemaFeatureHelper SnappingFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobSnappingData");
            string str;
            string MediaTypeSnap = null, BorderlessSnapping = null, PQSnap = null, InputBinSnapping = null;

            if (EditorModeFeature != null)
            {
                // Snapping only happens while JobTouchByUser's selected option is "Off";
                // BorderlessSnap and PrintQualitySnap then set that feature back to its first
                // option.
                if (EditorModeFeature.SelectedOption.Name == "Off")
                {
                    // The selected item's Tag names a per-size feature, e.g. a tag of "A4" looks
                    // up the feature "JobSnapp_A4".
                    var mediaSizeName=(MediaSizeComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag;
                    string MediaSizeSnapString = "JobSnapp_" + mediaSizeName;

                    if (MediaSizeSnapString != null)
                    {
                        var node = PrintSchemaHelperSource.Features.Find(node1 => node1.FeatureName == MediaSizeSnapString);

                        if (node != null)
                        {
                            // The selected option name carries all four snapping values between
                            // markers.
                            str = node.SelectedOption.Name;

                            if (str != null)
                            {
                                // From the marker pairs, the name reads MTS_<media
                                // type>_IB_<bin>_PQ_<quality>_BD_<borderless>_END; whatever stays
                                // null here, including when there is no JobSnapp_ feature, gets a
                                // default below.
                                MediaTypeSnap = ExtractString(str, "MTS_", "_IB");
                                BorderlessSnapping = ExtractString(str, "BD_", "_END");
                                PQSnap = ExtractString(str, "PQ_", "_BD");
                                InputBinSnapping = ExtractString(str, "IB_", "_PQ");
                            }
                        }

                        if (MediaTypeSnap == null)
                            MediaTypeSnap = "0_1004_0000_0_600x600";

                        if (BorderlessSnapping == null)
                            BorderlessSnapping = "None";

                        // The default bin depends on how many input bin options exist: with 3
                        // options it is "1", with 4 or more it is "7".
                        if (InputBinSnapping == null)
                        {
                            if (xlJobInputBinOptions.Count < 4)
                            {
                                InputBinSnapping = "1";
                            }
                            else
                            {
                                InputBinSnapping = "7";
                            }
                        }

                        if (PQSnap == null)
                            PQSnap = "Normal";
                    }

                    // Applied in this order: media type, input bin, borderless, then quality.
                    MediaTypeSnapping(MediaTypeSnap);
                    InputBinSnap(InputBinSnapping);

                    BorderlessSnap(BorderlessSnapping);

                    // Quality is only snapped when there is more than one resolution to choose
                    // from.
                    if (cboResolution.Items.Count > 1)
                    {
                        PrintQualitySnap(PQSnap);
                    }
                }
            }
        }
        #endregion

        #region Right Panel

        #region Media Size - Paper Size
        private void cboPageMediaSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs first so that txtPaperDim already shows the new size when its text and tag are
            // copied into the shortcut pane below.
            adjustPaperDim();

            int index;

            //cache the txtPaperDim values to use later for Printing Shortcuts

            if (rdoLandscape.IsChecked == true)
                envelopeGrid.HorizontalAlignment = HorizontalAlignment.Center;
            else
                envelopeGrid.HorizontalAlignment = HorizontalAlignment.Left;
                    
            txtSCPaperDim.Tag = txtPaperDim.Tag;
            txtSCPaperDim.Text = txtPaperDim.Text;

            // find out the correct media type in shortcut pane
            index = CompareComboboxItems(cboSCPageMediaSize, cboPageMediaSize);

            // A returned index equal to the item count of a non-empty list means no matching
            // entry, e.g. 5 items and a result of 5; the shortcut list then goes back to its first
            // entry instead of setting the shortcut combo.
            if (index == cboSCPageMediaSize.Items.Count && cboSCPageMediaSize.Items.Count != 0)
            {
                listPrintingShortcuts.SelectedIndex = 0;
            }
            else

                cboSCPageMediaSize.SelectedIndex = index;

            // Snapping runs last, after the shortcut pane has been updated.
            Snapping(cboPageMediaSize);
        }

        //This function returns the selected shortcut Name in GPD wheather it is COTS or Custom
        private string GetCurrentShortcutName()
        {
            string str;
            string shortcutName;

            // Requires a selected shortcut whose Tag is an XElement; a custom shortcut resolves
            // through its "parent" attribute, so a parent of "Photo" yields "JobPhoto", while a
            // built-in one uses its own "name".
            XElement psItem = ((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag as XElement;
            if (psItem.Attribute("type").Value == "custom")
            {
                shortcutName = psItem.Attribute("parent").Value;
                str = "Job" + shortcutName;
            }
            else
            {
                shortcutName = psItem.Attribute("name").Value;
                str = "Job" + shortcutName;
            }
            return str;
        }

        /// <summary>
        /// Rebuilds the shortcut-pane paper-size list from the capabilities XML and selects the
        /// entry matching the current PageMediaSize option.
        /// </summary>
        private void AddPSPaperSizes(ComboBox cboSCPageMediaSize)
        {
            string[] mediaFilterList = null;
            string paperSizeKeyWord;
            PrintSchemaFeatureHelper MediaSizeFeature;
            PrintSchemaFeatureHelper pageShortcutFeature;
            ComboBoxItem itemCombo;
            string str;
            bool filterMediaSize;
            int tagIndex;
            int selectedIndex = 0;
            string ShortcutGPDName;

            mediaFilterList = null;
            paperSizeKeyWord = null;

            MediaSizeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaSize");

            //Fetching "PageMedia" shortcut Tag value
            ShortcutGPDName = GetCurrentShortcutName();

            //If this feature doesn't contain any option, try retreiving the one from related jobshortcut
            pageShortcutFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == ShortcutGPDName);

            if (pageShortcutFeature != null)
            {
                // The option named "PaperSize" carries a semicolon list of allowed option names in
                // its DisplayName, e.g. "A4;Letter" becomes {"A4","Letter"}; with no such option
                // the list stays null and every size is shown.
                for (int i = 0; i < pageShortcutFeature.Options.Count; i++)
                {
                    if (pageShortcutFeature.Options[i].Name == "PaperSize")
                    {
                        str = pageShortcutFeature.Options[i].DisplayName;
                        mediaFilterList = str.Split(';');
                        break;
                    }
                }
            }

            if (MediaSizeFeature != null)
            {
                tagIndex = 0;

                lblSCMediaSize.Content = GPDStrings.LoadString(true, "IDS_PAGE_SIZE_COL_HK");
                if (MediaSizeFeature.SelectedOption != null)
                {
                    // The qualified name loses its "ns0000:" or "psk:" prefix up to the first
                    // colon, e.g. "psk:ISOA4" becomes "ISOA4", so it can be compared with the bare
                    // option names stored in item tags.
                    paperSizeKeyWord = getQName(MediaSizeFeature.SelectedOption.Name, MediaSizeFeature.SelectedOption.XmlNamespace);
                    if (paperSizeKeyWord != "")
                    {
                        if (paperSizeKeyWord.Contains("ns0000:") || paperSizeKeyWord.Contains("psk:"))
                        {
                            int index = paperSizeKeyWord.IndexOf(':');
                            paperSizeKeyWord = paperSizeKeyWord.Substring(index + 1);
                        }
                    }
                }

                // The handler is taken off before clearing so that removing and re-adding items
                // does not run cboSCPageMediaSize_SelectionChanged.
                if (cboSCPageMediaSize.Items.Count > 0)
                {
                    cboSCPageMediaSize.SelectionChanged -= new SelectionChangedEventHandler(cboSCPageMediaSize_SelectionChanged);
                    cboSCPageMediaSize.Items.Clear();
                }

                foreach (XElement paperMediaItem in xlPageMediaSizeOptions)
                {
                    // Custom media size is skipped, and tagIndex advances only for the entries
                    // that are kept, so MediaSizeFeature.Options is indexed by position among the
                    // non-custom entries.
                    if (paperMediaItem.Attribute("name").Value != getQName("CustomMediaSize", psk))
                    {
                        // skip custom media size
                        itemCombo = new ComboBoxItem();
                        itemCombo.Tag = MediaSizeFeature.Options[tagIndex].Name;

                        str = "";
                        try
                        {
                            // The label comes from the driver property bag, keyed by option name:
                            // a "string:" value is used literally after its first colon (e.g.
                            // "string:Postcard" shows "Postcard"), any other value is a resource
                            // id for GPDStrings, and an empty value or a throwing read falls back
                            // to the DisplayName property from the XML.
                            str = DriverPropertyBag.GetString(itemCombo.Tag.ToString());
                        }
                        catch
                        {
                            str = "";
                        }

                        if (str != "")
                        {
                            if (str.Contains("string:"))
                            {
                                int separator = str.IndexOf(':');
                                itemCombo.Content = str.Substring(separator + 1);
                            }
                            else
                                itemCombo.Content = GPDStrings.LoadString(false, str);

                        }
                        else
                            itemCombo.Content = paperMediaItem.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        itemCombo.IsEnabled = true;

                        // The filter needs an exact match on the option name; tagIndex still
                        // advances for entries that are filtered out, which keeps it aligned with
                        // the feature's options.
                        if (mediaFilterList != null)
                        {
                            filterMediaSize = false;
                            foreach (string str2 in mediaFilterList)
                            {
                                if (MediaSizeFeature.Options[tagIndex].Name == str2)
                                {
                                    filterMediaSize = true;
                                    break;
                                }
                            }

                            if (filterMediaSize)
                            {
                                cboSCPageMediaSize.Items.Add(itemCombo);
                            }
                        }
                        else
                        {
                            cboSCPageMediaSize.Items.Add(itemCombo);
                        }

                        tagIndex++;

                    }
                } //foreach

            }

            // The first item whose tag equals the keyword is selected; if none matches, item 0 is.
            // Because of filtering, this position can differ from the feature's option index.
            if (cboSCPageMediaSize.Items.Count > 0 && paperSizeKeyWord != null)
            {
                for (int j = 0; j < cboSCPageMediaSize.Items.Count; j++)
                {
                    if (paperSizeKeyWord.Equals(((ComboBoxItem)cboSCPageMediaSize.Items[j]).Tag.ToString()))
                    {
                        selectedIndex = j;
                        break;
                    }
                }
            }

            // Reattached before setting the index, so the initial selection does raise the
            // handler.
            cboSCPageMediaSize.SelectionChanged += new SelectionChangedEventHandler(cboSCPageMediaSize_SelectionChanged);
            cboSCPageMediaSize.SelectedIndex = selectedIndex;

        }

        private void adjustPaperDim()
        {
            double zoomVal = 100;
            IPrintSchemaPageMediaSizeOption selected;
            double ratioH, ratioW;

            // Toggle the grid size
            selected = (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];

            uint width = selected.WidthInMicrons;
            uint height = selected.HeightInMicrons;
            // Envelope sizes swap the preview to the envelope pane.
            if (IsEnvelopeSize(selected))
            {
                // hide the paper pane
                paperGrid.Visibility = Visibility.Hidden;
                // show the envelope pane
                envelopeGrid.Visibility = Visibility.Visible;
            }
            else
            {
                paperGrid.Visibility = Visibility.Visible;
                envelopeGrid.Visibility = Visibility.Hidden;
            }

            // Support the Print in another paper size
            if (rdoPrintDocumentOn.IsChecked == true)
            {
                //get the Print on another paper size
                int PrntOnSelectedIndex = cboPrintDocumentOn.SelectedIndex;
                // The target size is read at cboPrintDocumentOn's index from the same option list,
                // so that combo box must share the same order.
                IPrintSchemaPageMediaSizeOption prntSelected = (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[PrntOnSelectedIndex];

                uint prntMediaWidthBase = prntSelected.WidthInMicrons;
                uint prntMediaHeightBase = prntSelected.HeightInMicrons;

                // The uint division truncates microns to hundredths of a millimetre, e.g. 215900
                // becomes 2159, before scaling by the grid size; both axes divide by WidthBase.
                boundingBorder.Width = pageGrid.Width * (prntMediaWidthBase / 100) / WidthBase;
                boundingBorder.Height = pageGrid.Height * (prntMediaHeightBase / 100) / WidthBase;

                //update paper dimension
                if (IsInchSize(prntSelected))
                {
                    // There are 25400 microns per inch, and "F" gives two decimals, e.g. 215900 x
                    // 279400 shows "8.50 x 11.00 in."; unlike the regular branch, txtPaperDim.Tag
                    // is left unchanged here.
                    txtPaperDim.Text = String.Format("{0:F} x {1:F} in.", (prntMediaWidthBase / 25400d), (prntMediaHeightBase / 25400d));
                }
                else
                {
                    txtPaperDim.Text = String.Format("{0:F} x {1:F} mm", (prntMediaWidthBase / 1000d), (prntMediaHeightBase / 1000d));
                }

                if (chkCenter.IsChecked == true)
                {
                    paperGrid.HorizontalAlignment = HorizontalAlignment.Center;
                    paperGrid.VerticalAlignment = VerticalAlignment.Center;
                    envelopeGrid.HorizontalAlignment = HorizontalAlignment.Center;
                    envelopeGrid.VerticalAlignment = VerticalAlignment.Center;
                }
                else
                {
                    paperGrid.HorizontalAlignment = HorizontalAlignment.Left;
                    paperGrid.VerticalAlignment = VerticalAlignment.Top;
                    envelopeGrid.HorizontalAlignment = HorizontalAlignment.Left;
                    envelopeGrid.VerticalAlignment = VerticalAlignment.Top;
                }

                //Scale to fit
                if (chkScaleToFit.IsChecked == true)
                {
                    // The zoom is the smaller of the two target-to-source percentages. For
                    // example, a 210000 x 297000 source printed on 215900 x 279400 gives ratioW
                    // 102.81 and ratioH 94.07, so the zoom is 94.07.
                    ratioH = 100d * prntMediaHeightBase / height;
                    ratioW = 100d * prntMediaWidthBase / width;
                    sliderZoom.Value = ratioH > ratioW ? ratioW : ratioH;
                }
                else
                {
                    sliderZoom.Value = zoomVal;
                }
            }
            else
            {

                // Only paperGrid is reset to top-left here; envelopeGrid's horizontal alignment is
                // set by the selection handler from the orientation.
                paperGrid.HorizontalAlignment = HorizontalAlignment.Left;
                paperGrid.VerticalAlignment = VerticalAlignment.Top;

                boundingBorder.Width = pageGrid.Width * (width / 100) / WidthBase;
                boundingBorder.Height = pageGrid.Height * (height / 100) / WidthBase;

                if (IsInchSize(selected))
                {
                    txtPaperDim.Tag = GPDStrings.LoadString(true, "IDS_INCHES");
                    // "##.0##" keeps one to three decimals, so 215900 microns shows "8.5" and
                    // 279400 shows "11.0"; the Tag holds the unit text that the selection handler
                    // copies into the shortcut pane.
                    txtPaperDim.Text = string.Format("{0:##.0##}", selected.WidthInMicrons / 25400d) + " x " + string.Format("{0:##.0##}", selected.HeightInMicrons / 25400d) + " " + GPDStrings.LoadString(true, "IDS_INCHES");
                }
                else
                {
                    txtPaperDim.Tag = GPDStrings.LoadString(true, "IDS_MM");
                    // "##.##" drops trailing zeros, so 210000 microns shows "210" and 148500 shows
                    // "148.5".
                    txtPaperDim.Text = string.Format("{0:##.##}", selected.WidthInMicrons / 1000d) + " x " + string.Format("{0:##.##}", selected.HeightInMicrons / 1000d) + " " + GPDStrings.LoadString(true, "IDS_MM");
                }

             }// regular display

            // Runs after the preview size, visibility and alignment are all set.
            adjustLayoutGrids();
        }

        #endregion

        #region Media Type
        #endregion

        #region Print Color / Stapling
        private void cboPrintInGrayscale_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = 0;

            //find out the correct media type in shortcut pane
            index = CompareComboboxItems(cboSCColor, cboPrintInGrayscale);

            // Uses the same no-match rule as the paper-size handler: an index equal to the item
            // count falls back to the first shortcut.
            if (index == cboSCColor.Items.Count && cboSCColor.Items.Count != 0)
            {
                listPrintingShortcuts.SelectedIndex = 0;
            }
            else
                cboSCColor.SelectedIndex = index;


            ComboBoxItem item = cboPrintInGrayscale.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                string colorMode = item.Tag.ToString();
                // The preview bars only turn red, green and blue, or black, while the paper tab is
                // visible; any other case uses grays.
                if (PaperTab.Visibility == Visibility.Visible && colorMode == "Color")
                {
                    RedBar.Fill = Brushes.Red;
                    GreenBar.Fill = Brushes.Green;
                    BlueBar.Fill = Brushes.Blue;
                    txtPreviewCaption.Foreground = Brushes.Blue;
                }
                else if (PaperTab.Visibility == Visibility.Visible && colorMode == "Monochrome")
                {
                    RedBar.Fill = Brushes.Black;
                    GreenBar.Fill = Brushes.Black;
                    BlueBar.Fill = Brushes.Black;
                    txtPreviewCaption.Foreground = Brushes.Black;
                }
                else
                {
                    // preview is grayscale when the paper tab is not visible or the mode is unknown
                    RedBar.Fill = Brushes.Gray;
                    GreenBar.Fill = Brushes.LightGray;
                    BlueBar.Fill = Brushes.DarkGray;
                    txtPreviewCaption.Foreground = Brushes.Black;
                }
            }
        }
        #endregion

        #region PrintOnBothSides

        // PrintOnBothSides population function for Shortcuts
        private void AddDuplexPS(ComboBox cboSCPrintOnBothSides)
        {
            PrintSchemaFeatureHelper df;
            XElement duplexCaps;
            List<XElement> options;
            string[] duplexFilterList = null;
            PrintSchemaFeatureHelper jobFeature;
            string str;
            int i;
            ComboBoxItem item;
            string stringTag;
            string tag = null;
            int index = 0;
            int j;
            string ShortcutGPDName;

            df = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobDuplexAllDocumentsContiguously");

            // Expects the capabilities XML to contain the JobDuplexAllDocumentsContiguously
            // feature, since the lookup result is used directly.
            duplexCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobDuplexAllDocumentsContiguously", psk));
            options = duplexCaps.Elements(psf + "Option").ToList();

            //Fetching "PrintOnBothSides" shortcut value in GPD
            ShortcutGPDName = GetCurrentShortcutName();

            jobFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == ShortcutGPDName);
            if (jobFeature != null)
            {
                for (i = 0; i < jobFeature.Options.Count; i++)
                {
                    // The shortcut's "Duplex" option lists resource ids in its DisplayName,
                    // separated by semicolons; each id becomes one item label.
                    if (jobFeature.Options[i].Name == "Duplex")
                    {
                        str = jobFeature.Options[i].DisplayName;
                        duplexFilterList = str.Split(';');
                        break;
                    }
                }
            }


            if (cboSCPrintOnBothSides.Items.Count > 0)
            {
                cboSCPrintOnBothSides.SelectionChanged -= new SelectionChangedEventHandler(cboSCPrintOnBothSides_SelectionChanged);
                cboSCPrintOnBothSides.Items.Clear();
            }

            if (duplexFilterList != null)
            {
                for (i = 0; i < duplexFilterList.Length; i++)
                {
                    item = new ComboBoxItem();
                    item.Content = GPDStrings.LoadString(false, duplexFilterList[i]);
                    item.IsEnabled = true;
                    cboSCPrintOnBothSides.Items.Add(item);
                }
            }
            else
            {
                // Without a filter list, three fixed items are shown: none, flip on long edge and
                // flip on short edge.
                item = new ComboBoxItem();
                item.Content = GPDStrings.LoadString(false, "IDS_HPBOOKLET_NONE");
                item.IsEnabled = true;
                cboSCPrintOnBothSides.Items.Add(item);

                item = new ComboBoxItem();
                item.Content = GPDStrings.LoadString(false, "IDS_PS_FLIP_LONGEDGE");
                item.IsEnabled = true;
                cboSCPrintOnBothSides.Items.Add(item);

                item = new ComboBoxItem();
                item.Content = GPDStrings.LoadString(false, "IDS_PS_FLIP_SHORT_EDGE");
                item.IsEnabled = true;
                cboSCPrintOnBothSides.Items.Add(item);

            }

            stringTag = null;
            index = 0;
            // Finds the first capability option whose qualified name contains the selected duplex
            // option name and takes its DisplayName.
            foreach (XElement option in options)
            {
                tag = option.Attribute("name").Value;
                if (tag.Contains(df.SelectedOption.Name))
                {
                    stringTag = option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                    break;
                }
            }

            if (cboSCPrintOnBothSides.Items.Count > 0 && stringTag != null)
            {
                for (j = 0; j < cboSCPrintOnBothSides.Items.Count; j++)
                {
                    // Picks the first item whose label appears inside that display name; if
                    // nothing matches, item 0 is selected.
                    if (stringTag.Contains(((ComboBoxItem)cboSCPrintOnBothSides.Items[j]).Content.ToString()))
                    {
                        index = j;
                        break;
                    }
                }
            }

            // Reattached before setting the index, so this selection raises
            // cboSCPrintOnBothSides_SelectionChanged.
            cboSCPrintOnBothSides.SelectionChanged += new SelectionChangedEventHandler(cboSCPrintOnBothSides_SelectionChanged);
            cboSCPrintOnBothSides.SelectedIndex = index;
        }

        // PrintOnBothSides population function

        public void InitDuplex()
        {
            PrintSchemaFeatureHelper df;
            int counter, i;
            string duplexOptionName;
            ComboBoxItem itemCombo;

            XElement duplexCaps;
            List<XElement> duplexOptions;
            IPrintSchemaNUpOption prntCopySelection;
            int pagesperpg;


            // find the duplex setting indexs
            df = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobDuplexAllDocumentsContiguously");
            // Without the duplex feature the controls are hidden, and none of the setup below
            // runs, including the property-bag reads.
            if (df == null)
            {
                chkPrintOnBothSides.Visibility = Visibility.Hidden;
                chkFlipPagesUp.Visibility = Visibility.Hidden;
                lblBookletLayout.Visibility = Visibility.Hidden;
                cboBookletLayout.Visibility = Visibility.Hidden;
            }
            else
            {
                chkFlipPagesUp.Content = GPDStrings.LoadString(true, "IDS_PS_FLIP_SHORT_EDGE");
                lblBookletLayout.Content = GPDStrings.LoadString(true, "IDS_BOOKLET_PRINTING_SUI");
                lblSCBookletLayout.Content = GPDStrings.LoadString(true, "IDS_BOOKLET_PRINTING_SUI");
                counter = 0;
                i = 0;
                duplexCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobDuplexAllDocumentsContiguously", psk));
                duplexOptions = duplexCaps.Elements(psf + "Option").ToList();
                duplexOptionName = getQName(df.SelectedOption.Name, df.SelectedOption.XmlNamespace);

                cboPrintOnBothSides.Tag = GPDStrings.LoadString(false, "IDS_DUPLEX_AUTO");
                cboPrintOnBothSides.Items.Clear();

                foreach (XElement option in duplexOptions)
                {
                    itemCombo = new ComboBoxItem();
                    // Capability options and df.Options are paired by position, so both must list
                    // options in the same order.
                    itemCombo.Tag = df.Options[counter].Name;
                    itemCombo.Content = option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                    itemCombo.IsEnabled = true;
                    cboPrintOnBothSides.Items.Add(itemCombo);

                    // Selects the last option whose name equals the selected option's qualified
                    // name; if none does, i stays 0.
                    if (option.Attribute("name").Value == duplexOptionName) i = cboPrintOnBothSides.Items.Count - 1;

                    counter++;
                }

                cboPrintOnBothSides.SelectedIndex = i;

                // The shortcut list is built here, but its selection is overwritten at the end of
                // this block.
                AddDuplexPS(cboSCPrintOnBothSides);

                //flip page
                df = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobFlipPageUp");
                if (df != null)
                {
                    prntCopySelection = (IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem;
                    pagesperpg = 1;
                    if (cboDocumentNUp.SelectedIndex > 0)
                        pagesperpg = (int)prntCopySelection.PagesPerSheet;

                    // Flip is checked only for the third duplex entry; the first two clear it, and
                    // any other index leaves it unchanged.
                    if (cboPrintOnBothSides.SelectedIndex == 0)
                    {
                        chkFlipPagesUp.IsChecked = false;
                    }
                    else if (cboPrintOnBothSides.SelectedIndex == 1)
                    {
                        chkFlipPagesUp.IsChecked = false;
                    }
                    else if (cboPrintOnBothSides.SelectedIndex == 2)
                    {
                        chkFlipPagesUp.IsChecked = true;
                    }

                }

                // Subscribed after IsChecked is set above, so that initial assignment does not run
                // these handlers.
                chkFlipPagesUp.Checked += new RoutedEventHandler(chkFlipPagesUp_CheckedUnchecked);
                chkFlipPagesUp.Unchecked += new RoutedEventHandler(chkFlipPagesUp_CheckedUnchecked);
                chkPrintOnBothSides.Checked += new RoutedEventHandler(chkPrintOnBothSides_CheckedUnchecked);
                chkPrintOnBothSides.Unchecked += new RoutedEventHandler(chkPrintOnBothSides_CheckedUnchecked);

                // The shortcut index follows the main controls: 0 when no duplex is chosen, 2 with
                // flip checked, otherwise 1. Setting it raises the handler that AddDuplexPS
                // reattached.
                if ((cboPrintOnBothSides.SelectedIndex > 0) && (chkFlipPagesUp.IsChecked == true))
                    cboSCPrintOnBothSides.SelectedIndex = 2;
                else if ((cboPrintOnBothSides.SelectedIndex > 0) && (chkFlipPagesUp.IsChecked == false))
                    cboSCPrintOnBothSides.SelectedIndex = 1;
                else
                    cboSCPrintOnBothSides.SelectedIndex = 0;

                try
                {
                    // Both no-duplex values are read before changeDuplexDisplay and
                    // enable_disable_PrintOnBothSides run; a throwing read leaves an empty string.
                    noDuplexPaperSize = DriverPropertyBag.GetString("NoDuplexSize");
                }
                catch
                {
                    noDuplexPaperSize = "";
                }

                try
                {
                    noDuplexPaperType = DriverPropertyBag.GetString("NoDuplexType");
                }
                catch
                {
                    noDuplexPaperType = "";
                }

                // The display is refreshed first, and the print-on-both-sides control is checked
                // afterwards.
                changeDuplexDisplay();

                // confirm duplex now since it
                // there was no vaild value for print after both media type and paper size.
                // the app chooses a valid combo box item for it.
                enable_disable_PrintOnBothSides();
            }
        }
        #endregion

        #region TintTesting and Duplex Unit

        // For tint testing feature
        private void checkTintTesting()
        {
            IPrinterPropertyBag userBag = PrinterQueue.GetProperties();
            try
            {
                // Any exception from the queue property read, such as a missing key, leaves
                // "Disable".
                tintTesting = userBag.GetString("Config:TintTesting");
            }
            catch
            {
                tintTesting = "Disable";
            }
        }

        // check duplex Unit
        private void checkDuplexUnit()
        {
            IPrinterPropertyBag userBag = PrinterQueue.GetProperties();
            try
            {
                // If the read throws, the duplex unit is taken as "Installed".
                duplexInstalled = userBag.GetString("Config:DuplexUnit");
            }
            catch
            {
                duplexInstalled = "Installed";
            }
        }


        #endregion

        #endregion
    }
}
