/*
 * Fills and wires part of the printing-preferences window from Print Schema data. Option lists and
 * current choices come from the capabilities XML (xlCaps) and the ticket XML (xlTicket), matched
 * by qualified names that getQName builds. Tags, display names and selected options come from the
 * PrintSchemaHelperSource feature helpers. The Init methods fill combo boxes, select the entry
 * matching the ticket, and attach handlers, often before setting a selection so that the handler
 * also runs for the initial state. After that, the selection and text handlers keep dependent
 * controls such as N-up, presentation direction, poster, booklet and zoom consistent with each
 * other.
 */
namespace PrinterExtensionDesktop
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Xml.Linq;
    using System.Windows.Media;
    using System.Windows.Input;
    using Vallania.PrinterExtension.Helpers;
    using Vallania.PrinterExtension.Types;
    using System.Windows.Threading;

    /// <summary>
    /// The printing-preferences window, its layout built in code
    /// </summary>
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        #region Variables

        #region CreateInvisibleCombo
        /// <summary>
        /// Fills the hidden combos for N-up, pages to print, N-up borders, max dpi and print
        /// quality. Each block finds the feature in the capabilities XML and shows each Option's
        /// DisplayName property. The item tag comes from the helper feature's option at the same
        /// position, so the code assumes the helper lists options in the same order as the
        /// capabilities and has at least as many.
        /// </summary>
        private void InitInvisibleCombo()
        {
            int i = 0;
            List<XElement> nupOptions = null;
            var nupFeature = PrintSchemaHelperSource.Features.Find(p => p.FeatureName == "DocumentNUp");
            // A missing capabilities feature skips the whole block and leaves that combo
            // untouched; the N-up block also sets no selection.
            var nupCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentNUp", psk));
            if (nupCaps != null)
            {
                nupOptions = nupCaps.Elements(psf + "Option").ToList();
                string tagStr, displayName;
                tagStr = GPDStrings.LoadString(true, "IDS_NUP");
                displayName = tagStr + ":";
                this.cboDummyNup.Tag = displayName;
                this.cboDummyNup.Items.Clear();
                if (nupOptions != null)
                {
                    foreach (XElement option in nupOptions)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        // Unlike the other combos, which are tagged with option names, N-up items
                        // are tagged with the helper option's DisplayName.
                        item.Tag = nupFeature.Options[i].DisplayName;
                        item.Content = option.Elements(psf + "Property").FirstOrDefault(node=>node.Attribute("name").Value==getQName("DisplayName",psk)).Value;
                        item.IsEnabled = true;
                        cboDummyNup.Items.Add(item);
                        ++i;
                    }
                }
            }

            i = 0;
            int selPageRanges = 0;
            List<XElement> pageRangesOptions = null;
            var pageRangesFeature = PrintSchemaHelperSource.Features.Find(p => p.FeatureName == "DocumentPageRanges");
            // The page-range and N-up-border features are looked up under the mti prefix, not psk.
            var pageRangesCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentPageRanges", mti));
            if (pageRangesCaps != null)
            {
                pageRangesOptions = pageRangesCaps.Elements(psf + "Option").ToList();
                string selectedOptName;
                selectedOptName = getQName(pageRangesFeature.SelectedOption.Name, pageRangesFeature.SelectedOption.XmlNamespace);

                string tagStr, displayName;
                tagStr = GPDStrings.LoadString(false, "IDS_PAGES_TO_PRINT");
                displayName = tagStr + ":";
                this.cboDummyptop.Tag = displayName;
                this.cboDummyptop.Items.Clear();
                if (pageRangesOptions != null)
                {
                    foreach (XElement option in pageRangesOptions)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Tag = pageRangesFeature.Options[i].Name;
                        item.Content = option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        item.IsEnabled = true;
                        cboDummyptop.Items.Add(item);
                        if (option.Attribute("name").Value == selectedOptName)
                            selPageRanges = cboDummyptop.Items.Count - 1;
                        ++i;
                    }
                }
                // Takes its selection from the visible cboPagestoprint's index rather than from
                // the ticket.
                cboDummyptop.SelectedIndex = cboPagestoprint.SelectedIndex;
            }

            i = 0;
            int selNupBorders = 0;
            List<XElement> nupBordersOptions = null;
            var nupBordersFeature = PrintSchemaHelperSource.Features.Find(p => p.FeatureName == "JobNUpBorders");
            var nupBordersCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobNUpBorders", mti));
            if (nupBordersCaps != null)
            {
                nupBordersOptions = nupBordersCaps.Elements(psf + "Option").ToList();
                string selectedOptName;
                selectedOptName = getQName(nupBordersFeature.SelectedOption.Name, nupBordersFeature.SelectedOption.XmlNamespace);
                string tagStr, displayName;
                tagStr = GPDStrings.LoadString(false, "IDS_PAGEBORDERS");
                displayName = tagStr + ":";
                this.cboNupBorders.Tag = displayName;
                this.cboNupBorders.Items.Clear();
                if (nupBordersOptions != null)
                {
                    foreach (XElement option in nupBordersOptions)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Tag = nupBordersFeature.Options[i].Name;
                        item.Content = option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        item.IsEnabled = true;
                        cboNupBorders.Items.Add(item);
                        // Compares against the qualified name of the helper's selected option; if
                        // nothing matches, the first item (index 0) stays selected.
                        if (option.Attribute("name").Value == selectedOptName)
                            selNupBorders = cboNupBorders.Items.Count - 1;
                        ++i;
                    }
                }
                cboNupBorders.SelectedIndex = selNupBorders;
            }

            i = 0;
            int selMaxdpi = 0;
            List<XElement> maxDpiOptions = null;
            var maxDpiFeature = PrintSchemaHelperSource.Features.Find(p => p.FeatureName == "JobHPMaxDpi");
            var maxDpiCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobHPMaxDpi", mti));
            if (maxDpiCaps != null)
            {
                maxDpiOptions = maxDpiCaps.Elements(psf + "Option").ToList();
                string selectedOptName;
                selectedOptName = getQName(maxDpiFeature.SelectedOption.Name, maxDpiFeature.SelectedOption.XmlNamespace);

                string tagStr, displayName;
                tagStr = GPDStrings.LoadString(true, "IDS_MAXDPI");
                displayName = tagStr + ":";
                this.cboDummyMaxdpi.Tag = displayName;
                this.cboDummyMaxdpi.Items.Clear();
                if (maxDpiOptions != null)
                {
                    foreach (XElement option in maxDpiOptions)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Tag = maxDpiFeature.Options[i].Name;
                        item.Content = option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        item.IsEnabled = true;
                        cboDummyMaxdpi.Items.Add(item);
                        if (option.Attribute("name").Value == selectedOptName)
                            selMaxdpi = cboDummyMaxdpi.Items.Count - 1;
                        ++i;
                    }
                }
                cboDummyMaxdpi.SelectedIndex = selMaxdpi;
            }

            i = 0;
            int selQuality = 0;
            List<XElement> qualityOptions = null;
            var qualityFeature = PrintSchemaHelperSource.Features.Find(p => p.FeatureName == "PageOutputQuality");
            var qualityCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PageOutputQuality", psk));
            // Quality options are only read when both the capabilities feature and the helper
            // feature exist, so qualityFeature is non-null whenever the loop below runs.
            if (qualityCaps != null && qualityFeature != null)
                qualityOptions = qualityCaps.Elements(psf + "Option").ToList();

            string selQualityName;
            selQualityName = (qualityFeature == null) ? null : getQName(qualityFeature.SelectedOption.Name, qualityFeature.SelectedOption.XmlNamespace);

            string tagStr1, displayName1;
            tagStr1 = GPDStrings.LoadString(true, "IDS_PRINT_QUALITY");
            // Strips every underscore from the loaded label before appending the colon. For
            // example, "Print _Quality" becomes "Print Quality:".
            if (tagStr1.Contains("_"))
            {
                tagStr1 = tagStr1.Replace("_", "");
                
            }
            displayName1 = tagStr1 + ":";
            this.cboDummyResolution.Tag = displayName1;
            
            // This combo is cleared and labelled even when quality capabilities are missing,
            // unlike the blocks above.
            this.cboDummyResolution.Items.Clear();
            if (qualityOptions != null)
            {
                foreach (XElement option in qualityOptions)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = qualityFeature.Options[i].Name;
                    item.Content = option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                    item.IsEnabled = true;
                    cboDummyResolution.Items.Add(item);
                    if (option.Attribute("name").Value == selQualityName)
                        selQuality = cboDummyResolution.Items.Count - 1;
                    ++i;
                }
            }
            cboDummyResolution.SelectedIndex = selQuality;

        }
        #endregion

        /// <summary>
        /// Mirrors the 2-up layout choice into the presentation direction, but only while the
        /// layout combo is shown. Index 0 maps to direction 0, and any other index maps to
        /// direction 2.
        /// </summary>
        private void cbo2UpLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (cbo2UpLayout.Visibility == System.Windows.Visibility.Visible)
            {
                if (cbo2UpLayout.SelectedIndex == 0)
                    cboJobPresentationDirection.SelectedIndex = 0;
                else
                    cboJobPresentationDirection.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// Font scale for a given pages-per-sheet count. Counts with explicit values get them (for
        /// example, 4 gives 1.4 and 16 gives 4). The listed odd counts 1, 3, 5 and 7, and any
        /// unlisted count such as 12, fall through to 1.
        /// </summary>
        private double NUpFontSizeFactor(uint NUp)
        {
            switch (NUp)
            {
                case 1:
                    break;

                case 2:
                    return 1.2;

                case 3:
                    break;

                case 4:
                    return 1.4;

                case 5:
                    break;

                case 6:
                    return 2.0;

                case 7:
                    break;

                case 8:
                    return 2.2;

                case 9:
                    return 2.45;

                case 16:
                    return 4;

                case 25:
                    return 4;
            }
            return 1;
        }

        private void cboJobPresentationDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Reads the pages-per-sheet of the current N-up option to size the frame numbering.
			IPrintSchemaNUpOption sel = (cboDocumentNUp.SelectedItem as IPrintSchemaNUpOption);
			double factor = 100;
			double Fontfactor = NUpFontSizeFactor(sel.PagesPerSheet);

			// Example: a border height of 200, a grid height of 100 and 4-up (factor 1.4) give 100
			// × 200 / 140 ≈ 142.9, which is passed to MarkFrameNo.
			factor *= boundingBorder.Height / (pageGrid.Height * Fontfactor);
			// Sets the 2-up layout from bit 0 of the direction index divided by 2. Directions 2
			// and 3 give 1; directions 0, 1, 4 and 5 give 0. This round-trips with
			// cbo2UpLayout_SelectionChanged (layout 1 → direction 2 → layout 1), so the two
			// handlers stop once neither selection changes.
			cbo2UpLayout.SelectedIndex = (((cboJobPresentationDirection.SelectedIndex / 2) & 1) == 1 ? 1 : 0);

			MarkFrameNo(factor);
		}

        #region Doc-Page Tab
        #region Page Scaling
        /// <summary>
        /// Sets up the resizing group when the displayed ticket has a PageScaling feature. A false
        /// bFillCombos lets the method run again without re-attaching the checkbox, radio and
        /// print-on combo handlers. The slider and zoom text handlers near the end are attached on
        /// every call.
        /// </summary>
        public void InitPageScaling(bool bFillCombos = true)
		{
			XElement wdp = null;

			IPrintSchemaFeature feature = this.displayedPrintTicket.GetFeature("PageScaling");
			if (feature != null)
			{
				this.groupZoom.Header = GPDStrings.LoadString(false, "IDS_GB_RESIZING_OPTIONS");
				this.rdoZoomNone.Content = GPDStrings.LoadString(true, "IDS_ACTUAL_SIZE");
				this.rdoZoomPercentage.Content = GPDStrings.LoadString(true, "IDS_NORMAL_SIZE");
				this.rdoPrintDocumentOn.Content = GPDStrings.LoadString(true, "IDS_PRINT_DOC_ON");
				this.chkScaleToFit.Content = GPDStrings.LoadString(true, "IDS_SACLE_TO_FIT");
				if (bFillCombos)
				{
					this.chkScaleToFit.Checked += new RoutedEventHandler(this.chkScaleToFit_Checked);
				}
				if (bFillCombos)
				{
					this.chkScaleToFit.Unchecked += new RoutedEventHandler(this.chkScaleToFit_Unchecked);
                }
				if (bFillCombos)
				{
					this.rdoZoomNone.Checked += new RoutedEventHandler(this.rdoZoomNone_Checked);
					this.rdoZoomPercentage.Checked += new RoutedEventHandler(this.rdoZoomPercentage_Checked);
					this.rdoPrintDocumentOn.Checked += new RoutedEventHandler(this.rdoPrintDocumentOn_Checked);

				}



				// Only these two scaling options can carry a nested TargetMediaSize sub-feature.
				// wdp stays null otherwise, and later decides which radio CustomSquare maps to.
				if (feature.SelectedOption.Name == "FitApplicationImageableSizeToPageImageableSize" || feature.SelectedOption.Name == "CustomSquare")
				{
					XElement wdp1;
					XElement customsquare;
					XElement cmsmediasize = null;
					wdp1 = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PageScaling", psk));
					customsquare = wdp1.Element(psf + "Option");
					wdp = wdp1.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("TargetMediaSize",mti));
					if (wdp != null)
					{
						cmsmediasize = wdp.Element(psf + "Option");
						if(cmsmediasize != null)
						TargetMediaSize = cmsmediasize.Attribute("name").Value;
					}

				}

				// Lists the PageMediaSize capability options, excluding CustomMediaSize, as
				// targets for "print document on". Each item is tagged with the option's qualified
				// name.
				PrintSchemaFeatureHelper pmFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaSize");
				if (pmFeature != null)
				{
					var toPmFeature = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PageMediaSize", psk));
					var options= toPmFeature.Elements(psf + "Option").ToList();
					int TPMIdx = 0, selVal = 0;
                    

					cboPrintDocumentOn.Items.Clear();
					foreach(var opt in options)
					{
						if (opt.Attribute("name").Value == getQName("CustomMediaSize", psk))
							continue;
						ComboBoxItem item = new ComboBoxItem();
						item.Tag = opt.Attribute("name").Value;
						string tagStr = "";
                        
							// Label lookup order: the driver property bag value for the option
							// name, with any exception treated as no value. Then, if that value
							// contains "string:", the text after its first colon is used
							// literally; otherwise the value is treated as a resource key. With no
							// bag value, the capability DisplayName is used.
							try
							{
								tagStr = DriverPropertyBag.GetString(item.Tag.ToString());
							}
							catch
							{
								tagStr = "";
							}

						if (tagStr != "")
						{
							if (tagStr.Contains("string:"))
							{
								int i = tagStr.IndexOf(':');
								item.Content = tagStr.Substring(i + 1);
							}
							else
								item.Content = GPDStrings.LoadString(false, tagStr);
						}
						else
							item.Content = opt.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;

						item.Foreground = Brushes.Black;
						item.IsEnabled = true;
						cboPrintDocumentOn.Items.Add(item);
						// Selects the item whose name matches the ticket's target media size,
						// falling back to index 0.
						if (opt.Attribute("name").Value == TargetMediaSize)
							selVal = cboPrintDocumentOn.Items.Count - 1;
						++TPMIdx;

					}

					// The handler is attached before SelectedIndex is set, so a change of
					// selection here already updates TargetMediaSize, the duplex display and the
					// paper dimensions.
					if (bFillCombos)
						cboPrintDocumentOn.SelectionChanged += new SelectionChangedEventHandler(cboPrintDocumentOn_SelectionChanged);
					cboPrintDocumentOn.SelectedIndex = selVal;
				}

				// Scale-to-fit defaults to checked; the option-specific branches below may clear
				// it.
				this.chkScaleToFit.IsChecked = true;

				// With no target size from the ticket, the print-on combo follows the page media
				// size combo's index.
				if(TargetMediaSize == "")
				if (cboPrintDocumentOn != null)
					cboPrintDocumentOn.SelectedIndex = this.cboPageMediaSize.SelectedIndex;

				PrintSchemaFeatureHelper jobFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobScaleOffsetAlignment");
				// Without the alignment helper feature the method stops here. The radio buttons,
				// slider and zoom box are then left as they were, and Enable_Disable_PageScaling
				// and adjustPaperDim are not called.
				if (jobFeature == null)
					return;
				// Centering is on only when the alignment helper's selected option is named
				// "Center". The checkbox caption is taken from its first option.
				this.chkCenter.IsChecked = bCenterAligned = (jobFeature.SelectedOption.Name == "Center");
				this.chkCenter.Content = jobFeature.Options[0].DisplayName;


				if (feature.SelectedOption.Name == "CustomSquare")
				{
					// A CustomSquare without a target size is a plain percentage zoom. The
					// percentage comes from the PageScalingScale ParameterInit in the ticket when
					// present; otherwise iPageScaling keeps its current value.
					if (wdp == null)
					{
						this.rdoZoomPercentage.IsChecked = true;
						this.rdoZoomNone.IsChecked = false;
						this.rdoPrintDocumentOn.IsChecked = false;
						var parmInit = xlTicket.Elements(psf + "ParameterInit").FirstOrDefault(node => node.Attribute("name").Value == getQName("PageScalingScale", psk));
						if (parmInit != null)
						{
							iPageScaling = Convert.ToInt32(parmInit.Element(psf + "Value").Value);
						}


					}
					else
					{
						// A CustomSquare with a target size counts as printing on that size at
						// 100%, without scale to fit.
						this.rdoZoomPercentage.IsChecked = false;
						this.rdoZoomNone.IsChecked = false;
						this.rdoPrintDocumentOn.IsChecked = true;
						this.chkScaleToFit.IsChecked = false;
						iPageScaling = 100;

					}
				}
				else if (feature.SelectedOption.Name == "FitApplicationImageableSizeToPageImageableSize")
				{
					this.rdoZoomPercentage.IsChecked = false;
					this.rdoZoomNone.IsChecked = false;
					this.rdoPrintDocumentOn.IsChecked = true;
					this.chkScaleToFit.IsChecked = true;
				}
				else if (feature.SelectedOption.Name == "None")
				{
					this.rdoZoomPercentage.IsChecked = false;
					this.rdoZoomNone.IsChecked = true;
					this.rdoPrintDocumentOn.IsChecked = false;


				}

                // The slider handler is attached before its value is set, so it also sees the
                // initial scale. The zoom caption shows the slider value truncated to an integer,
                // for example "150%".
                sliderZoom.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.sliderZoom_ValueChanged);
				sliderZoom.Value = iPageScaling;
				edZoom.Text = iPageScaling.ToString();
				edZoom.KeyDown += new KeyEventHandler(this.edZoom_KeyDown);

				edZoom.LostFocus += new RoutedEventHandler(this.edZoom_LostFocus);
				edZoom.PreviewTextInput += new TextCompositionEventHandler(this.edZoom_PreviewTextInput);
				edZoom.TextChanged += new TextChangedEventHandler(this.edZoom_TextChanged);
				int scaleSetting = (int)this.sliderZoom.Value;
				this.txtZoom.Content = scaleSetting.ToString() + "%";


				// Calls the alignment handlers directly with null arguments so their effect is
				// applied even if setting IsChecked raises no event because the state did not
				// change.
				if (this.bCenterAligned)
					this.chkCenter_Checked(null, null);
				else
					this.chkCenter_Unchecked(null, null);

				this.chkCenter.IsChecked = this.bCenterAligned;

				Enable_Disable_PageScaling();
				adjustPaperDim();


			}
		}
		/// <summary>
		/// Drives the slider while typing, clamped to 25–400. Empty text gives 25, and "1000" moves
		/// the slider to 400 but leaves the text as typed. Non-numeric text is cleared, which
		/// raises this handler again with empty text.
		/// </summary>
		private void edZoom_TextChanged(object sender, TextChangedEventArgs e)
		{
			int val = 0;
			if (edZoom.Text.Length != 0)
			{
				int value;
				if (int.TryParse(edZoom.Text, out value))
				{
					val = value;
				}
				else
				{
					edZoom.Text = string.Empty;
				}
			}
			if (val < 25) val = 25;
			if (val > 400) val = 400;
			sliderZoom.Value = val;
		}

		/// <summary>
		/// On leaving the box, writes the clamped value back to both the slider and the text. Empty
		/// text becomes 25; text that int.Parse rejects, such as a number too large for an int,
		/// becomes 400.
		/// </summary>
		private void edZoom_LostFocus(object sender, RoutedEventArgs e)
		{

			int val = 0;
			if (edZoom.Text.Length != 0)
			{
				try
				{
					val = int.Parse(edZoom.Text);
				}
				catch
				{
					val = 400;
				}
			}
			if (val < 25) val = 25;
			if (val > 400) val = 400;
			sliderZoom.Value = val;
			edZoom.Text = Convert.ToString(val);
		}
		#endregion



		#endregion
		#region PageScaling
		private void chkScaleToFit_Unchecked(object sender, RoutedEventArgs e)
		{
			adjustPaperDim();
		}
		private void chkScaleToFit_Checked(object sender, RoutedEventArgs e)
		{
			adjustPaperDim();
		}
		/// <summary>
		/// Records the chosen target media size from the item tag, then refreshes the duplex
		/// display and the paper dimensions, in that order.
		/// </summary>
		private void cboPrintDocumentOn_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBoxItem t = cboPrintDocumentOn.SelectedItem as ComboBoxItem;
			if (t != null)
				TargetMediaSize = t.Tag.ToString();

            changeDuplexDisplay();
			adjustPaperDim();
		}
		#endregion
		#region InitPoster  
		/// <summary>
		/// Sets up the poster combo when the displayed ticket has a PagePoster feature. The group
		/// header is the capabilities feature's display name with the ampersand removed. The
		/// helper's options are bound directly as the items.
		/// </summary>
		public void InitPoster()
		{
			IPrintSchemaFeature feature;
			if ((feature = this.displayedPrintTicket.GetFeature("PagePoster")) != null)
			{
				IPrintSchemaFeature feature1 =
					this.displayedPrintTicket.GetCapabilities().GetFeature("PagePoster");
				this.groupPoster.Header = removeAmpersand(true, feature1.DisplayName);
				PrintSchemaFeatureHelper jobFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PagePoster");
				if (jobFeature != null)
				{
					// The handler is attached before the initial selection so displayPoster runs
					// for the ticket's current poster option.
					cboPagePoster.SelectionChanged += new SelectionChangedEventHandler(this.cboPagePoster_SelectionChanged);
					cboPagePoster.ItemsSource = jobFeature.Options;
					cboPagePoster.SelectedItem = jobFeature.SelectedOption;
				}
			}

		}
		/// <summary>
		/// Any poster option after the first resets N-up to its first entry, and resets a Booklet
		/// or JapaneseBooklet layout to the first layout. The poster preview is redrawn in every
		/// case.
		/// </summary>
		private void cboPagePoster_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cboPagePoster.SelectedIndex > 0)
			{

				if (cboDocumentNUp != null)
					cboDocumentNUp.SelectedIndex = 0;
				if (cboBookletLayout != null)
				{
					if (cboBookletLayout.SelectedItem != null)
					{
						ComboBoxItem t = cboBookletLayout.SelectedItem as ComboBoxItem;
						if (t != null)
							if ((t.Tag.ToString() == "Booklet") || (t.Tag.ToString() == "JapaneseBooklet"))
								cboBookletLayout.SelectedIndex = 0;
					}
				}
			}
			displayPoster();
		}
		#endregion

		#region InitJobStorage



        public void InitJobStorageMode()
        {
            return;
        }






		private void disable_enable_JobStorageTab()
		{

		}

		#endregion

        #endregion

      
    }
}
