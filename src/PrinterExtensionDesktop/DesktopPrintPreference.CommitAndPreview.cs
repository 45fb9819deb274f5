/*
 * Turns the dialog's selections into print ticket changes and keeps the preview pane in step with
 * them. When validation reports conflicts, HandleTicketConstraints lists the conflicting combo box
 * pairs and asks whether to go on. On Yes, CommitPrintTicketAsync reads the validated ticket into
 * the shared xlTicket field, runs the Modify and AddJobVars helpers over it, writes it back and
 * starts an asynchronous commit whose completion finishes the request and closes the window.
 * ModifyPrintTicketXml runs a smaller set of the same helpers against displayedPrintTicket, and
 * AddParameterInit replaces a named psf:ParameterInit element in xlTicket. The remaining handlers
 * react to zoom, orientation, centering and poster controls by rebuilding transforms, clips,
 * visibility and overlay shapes on the preview grids.
 */
namespace PrinterExtensionDesktop
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Resources;
    using System.Xml.Linq;
    using Vallania.PrinterExtension.Helpers;
    using Vallania.PrinterExtension.Types;
    
    using System.Windows.Media.Effects;

    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        #region Private Methods

        /// <summary>
        /// Handle the validated print ticket object
        /// and apply constraints to it based on the
        /// current selections from the user
        /// </summary>
        /// <param name="validatedTicket">
        /// The validated print ticket object
        /// </param>
        private void HandleTicketConstraints(IPrintSchemaTicket validatedTicket)
        {
            // The conflict text starts from the localized IDS_SELECTION_CONFLICTS string, and each
            // conflicting pair found below is appended to it. If no pair matches, the dialog still
            // shows only this base text.
            string message = GPDStrings.LoadString(false, "IDS_SELECTION_CONFLICTS");
            string title = GPDStrings.LoadString(false, "IDS_SELECTION_CONFLICTS_TITLE");
            // This must run before the loop, which reads NumofInvalidCombinations and, at the same
            // index iNum, the InvalidP1Feature, InvalidP1Index, InvalidP2Feature, InvalidP2Index
            // and InvalidP2Option arrays.
            LoadInvalidCombinations();
            
            int iNum = 1;
            // Each entry pairs a first control and option index with a second one. An entry counts
            // as a conflict only when both controls currently show the listed selections.
            for (iNum = 0; iNum < NumofInvalidCombinations; iNum++)
            {
                if (InvalidP1Feature[iNum] != null)
                {
                    // The stored feature value is converted to a control name and looked up with
                    // FindName. A name with no matching element yields null, and the entry is
                    // skipped.
                    string strP1Feature = ComboBoxConversion.GetValue<string>(InvalidP1Feature[iNum]);
                    object objP1Name = this.FindName(strP1Feature);

                    // The found element is cast to ComboBox, and an empty combo box is skipped.
                    // The first half of the conflict holds when SelectedIndex equals
                    // InvalidP1Index; for example, InvalidP1Index[0] = 2 matches only while the
                    // third item is selected.
                    if ((objP1Name != null) && (((ComboBox)objP1Name).Items.Count > 0))
                        if (((ComboBox)objP1Name).SelectedIndex == InvalidP1Index[iNum])
                        {
                            if (InvalidP2Feature[iNum] != null)
                            {
                                string strP2Feature = ComboBoxConversion.GetValue<string>(InvalidP2Feature[iNum]);
                                object objP2Name = this.FindName(strP2Feature);

                                if ((objP2Name != null) && (((ComboBox)objP2Name).Items.Count > 0))
                                {
                                    // A page size marked CUSTOM is matched by tag instead of by
                                    // index. Any selected media whose Tag text begins with
                                    // UserForm counts as custom.
                                    if ((strP2Feature == "cboPageMediaSize") && (InvalidP2Option[iNum] == "CUSTOM"))
                                    {
                                        if ((cboPageMediaSize != null) && (((ComboBoxItem)cboPageMediaSize.SelectedItem).Tag.ToString().IndexOf("UserForm") == 0))
                                        {
                                            // Any exception while building these lines is
                                            // swallowed, so that pair adds nothing to the message
                                            // and the loop goes on.
                                            try
                                            {
                                                ComboBoxItem cbMedia = ((ComboBox)objP2Name).SelectedItem as ComboBoxItem;
                                                if (cbMedia != null)
                                                {
                                                    ComboBoxItem cbFrom = ((ComboBox)objP1Name).SelectedItem as ComboBoxItem;
                                                    // The appended block has two lines: the first
                                                    // control's Tag and item text, then the second
                                                    // control's Tag and item text, each followed by a
                                                    // newline.
                                                    if (cbFrom != null)
                                                        message += "\n" + ((ComboBox)objP1Name).Tag.ToString() + " " + cbFrom.Content.ToString() + "\n" +
                                                                    ((ComboBox)objP2Name).Tag.ToString() + " " + cbMedia.Content.ToString() + "\n";
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                    else
                                        if (((ComboBox)objP2Name).SelectedIndex == InvalidP2Index[iNum])
                                        {
                                            // For all other entries, the second control must sit
                                            // at InvalidP2Index. removeAmpersand is applied to the
                                            // first item's text and to the second control's Tag
                                            // before they are appended.
                                            try
                                            {
                                                ComboBoxItem cbPrint = ((ComboBox)objP2Name).SelectedItem as ComboBoxItem;
                                                if (cbPrint != null)
                                                    message += "\n" + ((ComboBox)objP1Name).Tag.ToString() + " " + removeAmpersand(false, (((ComboBox)objP1Name).SelectedItem as ComboBoxItem).Content.ToString()) + "\n" +
                                                                removeAmpersand(false, ((ComboBox)objP2Name).Tag.ToString()) + " " + cbPrint.Content.ToString() + "\n";
                                            }
                                            catch { }
                                        }
                                }
                            }
                        }
                }
            }

            // The warning dialog is shown after the loop whether or not any pair was appended,
            // with Yes as the default button.
            MessageBoxResult messageBoxResult = CustomMessageBox.Show(this, message, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Yes);


            // Only Yes commits the ticket; No and Cancel both take the else branch.
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // bConflictsAccepted records that the user kept the conflicting settings, and it
                // is set before the commit starts.
                bConflictsAccepted = true;
                this.CommitPrintTicketAsync(validatedTicket);
            }
            else
            {
                // Raising PropertyChanged for PrintSchemaHelperSource makes any binding on that
                // property read it again. The window stays open, because neither the commit nor a
                // close runs on this path.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PrintSchemaHelperSource"));
                this.ValidationModalDialog.Completed -= PrintTicketValidateCompleted;
            }
            // OK is re-enabled on both paths, including while an accepted commit is still running.
            OkButton.IsEnabled = true;
        }

        /// <summary>
        /// Apply the validated print ticket and commit it
        /// to the print system asynchronously.
        /// </summary>
        /// <param name="validatedTicket">
        /// The validated print ticket object.
        /// </param>
        private void CommitPrintTicketAsync(IPrintSchemaTicket validatedTicket)
        {
            // The validated ticket XML is parsed into the shared xlTicket field, which the helpers
            // below read and change in place.
            using (Stream ticketReadStream = validatedTicket.GetReadStream())
            {
                xlTicket = XElement.Load(ticketReadStream);
            }
            // The helpers run in this fixed order against the same xlTicket, so a later one sees
            // elements that an earlier one added or removed.
            ModifyPageScaling();
            AddJobVars();
            ModifyDocumentBinding();
            ModifyNUp();
            ModifyInserts();
            ModifyDuplex();

            // The changed XML goes back into validatedTicket before the commit, so the committed
            // ticket carries these edits.
            using (Stream ticketWriteStream = validatedTicket.GetWriteStream())
            {
                xlTicket.Save(ticketWriteStream);
            }

            // The commit goes through the ticket held in printerExtensionEventArgs. If CommitAsync
            // returns null, no handler is attached, the request is not completed here and the
            // window remains open.
            IPrintSchemaAsyncOperation operation = printerExtensionEventArgs.Ticket.CommitAsync(validatedTicket);
            
            if (operation != null)
            {
                // The Completed handler is attached before Start is called.
                operation.Completed += this.PrintTicketCommitCompleted;
                operation.Start();
            }
        }

        /// <summary>
        /// Handle when the commit operation has completed.
        /// </summary>
        /// <param name="sender">
        /// The event object.
        /// </param>
        /// <param name="e">
        /// The event arguments containing the operation result object.
        /// </param>
        private void PrintTicketCommitCompleted(object sender, PrintSchemaAsyncOperationEventArgs e)
        {
            // Completion ends the request and closes the window without looking at the operation
            // result in e.
            this.CompleteRequestAndCloseWindow();
        }

        private void CompleteRequestAndCloseWindow()
        {
            // Dispatcher.Invoke runs Request.Complete synchronously on the window's dispatcher
            // thread and returns only after it finishes, whichever thread calls this method.
            this.Dispatcher.Invoke(new Action(() => 
            { 
                this.printerExtensionEventArgs.Request.Complete();
            }
            ));

            // requestCompleted is set only after Complete has returned, and before CloseWindow
            // runs.
            this.requestCompleted = true;
            this.CloseWindow();
        }

        /// <summary>
        /// Apply the current selections to the displayed print ticket.
        /// </summary>
        /// <param name="bSave">whether the modified ticket is written back</param>
        private void ModifyPrintTicketXml(bool bSave)
        {
            //Open displayedPrintTicket
            using (Stream ticketReadStream = displayedPrintTicket.GetReadStream())
            {
                // Unlike CommitPrintTicketAsync, this reads displayedPrintTicket and applies only
                // page scaling, N-up, duplex and job variables, in that order. Document binding
                // and inserts are not touched.
                xlTicket = XElement.Load(ticketReadStream);
            }

            ModifyPageScaling();
            ModifyNUp();
            ModifyDuplex();

            AddJobVars();

            //save the xlTicket to displayedPrintTicket
            using (Stream ticketWriteStream = displayedPrintTicket.GetWriteStream())
            {
                // The write stream is opened in either case, but xlTicket is saved into it only
                // when bSave is true.
                if (bSave) xlTicket.Save(ticketWriteStream);
            }
        }

        /// <summary>
        /// Builds a prefixed name string for the five known namespaces; for example, keyword Value
        /// with psf gives psfPrefix followed by :Value. Any other namespace returns the keyword
        /// unprefixed.
        /// </summary>
        public string getQName(string keyword,System.Xml.Linq.XNamespace ns)
        {
            if( ns == psk) //psk
                return pskPrefix + ':' + keyword;
            else if (ns == psf) //psf
                return psfPrefix + ':' + keyword;
            else if (ns == xsi) //xsi
                return xsiPrefix + ':' + keyword;
            else if (ns == xsd) //xsd
                return xsdPrefix + ':' + keyword;
            else if (ns == mti) //mti
                return mtiPrefix + ':' + keyword;
            else
                return keyword;
        }


        /// <summary>
        /// Get the media width
        /// </summary>
        /// <param name="optionName">media option</param>
        /// <returns>the width in microns, or 0 if the option is not found</returns>
        private UInt32 getMediaWidth(string optionName)
        {
            // Looks up the PageMediaSize feature by name and returns the width of the first option
            // whose Name equals optionName. A missing feature and a missing option both give 0.
            PrintSchemaFeatureHelper pageMediaSizeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaSize");
            if (pageMediaSizeFeature != null)
            {
                foreach (IPrintSchemaPageMediaSizeOption mediaOption in pageMediaSizeFeature.Options)
                {
                    if (mediaOption.Name == optionName)
                    {
                        return mediaOption.WidthInMicrons;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Get the media height
        /// </summary>
        /// <param name="optionName">media option</param>
        /// <returns>the height in microns, or 0 if the option is not found</returns>
        private UInt32 getMediaHeight(string optionName)
        {
            // Uses the same search as getMediaWidth, returning HeightInMicrons of the first option
            // named optionName, or 0 when none matches.
            PrintSchemaFeatureHelper pageMediaSizeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaSize");
            if (pageMediaSizeFeature != null)
            {
                foreach (IPrintSchemaPageMediaSizeOption mediaOption in pageMediaSizeFeature.Options)
                {
                    if (mediaOption.Name == optionName)
                    {
                        return mediaOption.HeightInMicrons;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// remove existing ParameterInit element and add new ParameterInit element
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">integer value</param>
        private void AddParameterInit(string name,int value)
        {
            //remove existing psf:ParameterInit and add new one
            //should find the first
            XElement parameter = ( from node in xlTicket.Elements(psf +"ParameterInit")
                                                    let attribute = node.Attribute("name")
                                                    where attribute != null && attribute.Value == name
                                                    select node ).FirstOrDefault();

            // Only the first psf:ParameterInit child of the root carrying this name attribute is
            // removed. The replacement is then appended as the root's last child, not put back in
            // the old position.
            if( parameter != null )
                parameter.Remove();

            //add new one
            XElement xeParameterInit = new XElement(psf + "ParameterInit");
            xeParameterInit.SetAttributeValue("name", name);

            // The integer is written as text under a psf:Value typed xsd:integer; for example,
            // name N and value 3 give a ParameterInit named N whose Value child holds 3.
            XElement xeValue = new XElement(psf + "Value", Convert.ToString(value));
            xeValue.SetAttributeValue(xsi + "type", "xsd:integer");
            xeParameterInit.Add(xeValue);
            xlTicket.Add(xeParameterInit);
        }


 
        /// <summary>
        /// String overload of AddParameterInit: it does the same remove-then-append of the first
        /// ParameterInit named name, but the Value child holds the text as given and is typed
        /// xsd:string.
        /// </summary>
        private void AddParameterInit(string name, string value)
        {
            //remove existing psf:ParameterInit and add new one
                        XElement parameter = ( from node in xlTicket.Elements(psf +"ParameterInit")
                                                                let attribute = node.Attribute("name")
                                                               where attribute != null && attribute.Value == name
                                                               select node ).FirstOrDefault();
            
                        if( parameter != null )
                            parameter.Remove();

            //add new one
            XElement xeParameterInit = new XElement(psf + "ParameterInit");
            xeParameterInit.SetAttributeValue("name", name);

            XElement xeValue = new XElement(psf + "Value", value);
            xeValue.SetAttributeValue(xsi + "type", "xsd:string");
            xeParameterInit.Add(xeValue);
            xlTicket.Add(xeParameterInit);
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// All three page scaling radio buttons share this refresh: first the control states for
        /// the chosen mode are set, then adjustPaperDim runs.
        /// </summary>
        private void rdoZoomNone_Checked(object sender, RoutedEventArgs e)
        {
            Enable_Disable_PageScaling();
            adjustPaperDim();
        }

        private void rdoZoomPercentage_Checked(object sender, RoutedEventArgs e)
        {
            Enable_Disable_PageScaling();
            adjustPaperDim();
        }

        private void rdoPrintDocumentOn_Checked(object sender, RoutedEventArgs e)
        {
            Enable_Disable_PageScaling();
            adjustPaperDim();
        }

        /// <summary>
        /// Zoom percentage enables the slider and edit box, turns centering off and resets
        /// cboPrintDocumentOn to its first item. PrintDocumentOn fixes zoom at 100, turns centering
        /// on and enables scale to fit. None also fixes zoom at 100 with centering on, and disables
        /// the slider, edit box, scale to fit and print-on list.
        /// </summary>
        private void Enable_Disable_PageScaling()
        {
            if ((bool)rdoZoomPercentage.IsChecked)
            {
                //allow users to scale a document
                sliderZoom.IsEnabled = true;
                chkCenter.IsEnabled = false;
                // Setting IsChecked raises chkCenter_Checked or chkCenter_Unchecked when the state
                // changes, which moves the preview scale origin. bCenterAligned is kept equal to
                // the check box.
                chkCenter.IsChecked = bCenterAligned = false;
                txtZoom.IsEnabled = true;
                edZoom.IsEnabled = true;
                chkScaleToFit.IsEnabled = false;

                cboPrintDocumentOn.IsEnabled = false;
                cboPrintDocumentOn.SelectedIndex = 0;
            }
            else if ((bool)rdoPrintDocumentOn.IsChecked)
            {
                // Assigning 100 raises sliderZoom_ValueChanged when the value differs, which
                // resets the preview scale factor to 1.
                sliderZoom.Value = 100;
                sliderZoom.IsEnabled = false;
                edZoom.IsEnabled = false;
                chkCenter.IsChecked = bCenterAligned = true;
                chkCenter.IsEnabled = false;
                txtZoom.IsEnabled = false;
                chkScaleToFit.IsEnabled = true;

                cboPrintDocumentOn.IsEnabled = true;

                // A multi-page N-up choice is reset to the first item when print-on is chosen,
                // unless cboBookletLayout is past its first item.
                if (cboDocumentNUp.SelectedIndex >= 1 && cboBookletLayout.SelectedIndex == 0)
                    cboDocumentNUp.SelectedIndex = 0;
            }
            else  //"None"
            {
                //NOTE: sliderZoom.Value must be 100 in order to support NUp
                sliderZoom.Value = 100;
                sliderZoom.IsEnabled = false;
                edZoom.IsEnabled = false;
                chkCenter.IsChecked = bCenterAligned = true;
                chkScaleToFit.IsEnabled = false;

                cboPrintDocumentOn.IsEnabled = false;

                txtZoom.IsEnabled = false;
                cboPrintDocumentOn.SelectedIndex = 0;
            }
            // Both refreshes run for every mode, so the duplex display and the summary match the
            // new scaling.
            changeDuplexDisplay();
            UpdateSummary();
        }


        private void sliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (txtZoom != null)
            {
                // The slider value is a percentage: 150 gives a scale factor of 1.5, the label
                // 150%, and, when allowed, edZoom text 150.
                double sliderValue = e.NewValue / 100;
                int percentages = (Int32)e.NewValue;
                txtZoom.Content = percentages.ToString() + "%";

                // edZoom is overwritten only when it holds non-blank text and either lacks
                // keyboard focus or holds 25 or more. A partly typed value below 25 in the focused
                // box is therefore left alone. Int32.Parse runs only in the focused case, because
                // of short-circuit evaluation.
                if (edZoom.Text.Length > 0 && !string.IsNullOrWhiteSpace(edZoom.Text)&& (!edZoom.IsKeyboardFocused|| Int32.Parse(edZoom.Text) >= 25))
                    edZoom.Text = percentages.ToString();

                // One TransformGroup holding a uniform ScaleTransform is built and shared by
                // paperGrid and envelopeGrid, replacing any transform they had.
                ScaleTransform zoomTransform = new ScaleTransform();
                zoomTransform.ScaleX = sliderValue;
                zoomTransform.ScaleY = sliderValue;

                TransformGroup aGroup = new TransformGroup();
                aGroup.Children.Add(zoomTransform);

                paperGrid.RenderTransform = aGroup;
                envelopeGrid.RenderTransform = aGroup;


                // When bWmZoom is set, the watermark keeps its own transform group. Only its first
                // ScaleTransform child gets the new factor, and the other children are left
                // unchanged.
                if (bWmZoom)
                {
                    TransformGroup wm = wmRect.RenderTransform as TransformGroup;
                    if (wm != null)
                    {
                        foreach (Transform t in wm.Children)
                        {
                            if (t.GetType().Name == "ScaleTransform")
                            {
                                ScaleTransform tr = t as ScaleTransform;
                                if (tr != null)

                                    tr.ScaleX = tr.ScaleY = sliderValue;
                                break;
                            }
                        }
                    }

                }
            }
        }

        private void rdoRotate_Checked(object sender, RoutedEventArgs e)
        {
            // A fresh 180 degree RotateTransform turns the preview border upside down and replaces
            // any earlier render transform on boundingBorder.
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.Angle = 180;
            boundingBorder.RenderTransform = rotateTransform;
        }

        private void rdoNoRotate_Checked(object sender, RoutedEventArgs e)
        {
            // An angle of 0 restores the unrotated border, again by replacing the whole render
            // transform.
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.Angle = 0;
            boundingBorder.RenderTransform = rotateTransform;
        }

        private void chkCenter_Checked(object sender, RoutedEventArgs e)
        {
            // A render origin of (0.5, 0.5) makes the zoom scale shrink or grow toward the centre
            // of each grid and of the watermark.
            paperGrid.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            envelopeGrid.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            wmRect.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
        }

        private void chkCenter_Unchecked(object sender, RoutedEventArgs e)
        {
            // Origin (0, 0) scales from the top-left corner instead; for example, at 50 percent
            // the page fills the top-left quarter of its space.
            paperGrid.RenderTransformOrigin = new System.Windows.Point(0, 0);
            envelopeGrid.RenderTransformOrigin = new System.Windows.Point(0, 0);
            wmRect.RenderTransformOrigin = new System.Windows.Point(0, 0);
        }

        private void displayPoster()
        {
            // The poster overlay is hidden when the combo box is null or its first item is
            // selected.
            if (cboPagePoster == null || cboPagePoster.SelectedIndex <= 0)
                posterGrid.Visibility = System.Windows.Visibility.Hidden;
            else
            {
                posterGrid.Visibility = System.Windows.Visibility.Visible;
                // Existing children are cleared, so each call draws only the dividers for the
                // current choice. An index above 4 leaves the grid visible but empty.
                posterGrid.Children.Clear();

                System.Windows.Shapes.Rectangle rect;
                switch (cboPagePoster.SelectedIndex)
                {
                    // Index 1 draws one horizontal and one vertical line, each 430 units long, at
                    // the grid's default centred position, so the preview is split into a 2 by 2
                    // layout.
                    case 1:
                        rect = new System.Windows.Shapes.Rectangle();
                        rect.Width = 430;
                        rect.Height = 4;
                        rect.Stroke = System.Windows.Media.Brushes.Black;
                        posterGrid.Children.Add(rect);

                        rect = new System.Windows.Shapes.Rectangle();
                        rect.Width = 4;
                        rect.Height = 430;
                        rect.Stroke = System.Windows.Media.Brushes.Black;
                        posterGrid.Children.Add(rect);

                        // A 2-unit bar filled with the preview background is laid over each 4-unit
                        // black-stroked line, leaving two thin outlines with a gap between them.
                        rect = new System.Windows.Shapes.Rectangle();
                        rect.Width = 430;
                        rect.Height = 2;
                        rect.Fill = previewPane.Background;
                        posterGrid.Children.Add(rect);

                        rect = new System.Windows.Shapes.Rectangle();
                        rect.Width = 2;
                        rect.Height = 430;
                        rect.Fill = previewPane.Background;
                        posterGrid.Children.Add(rect);
                        break;

                    case 2:
                    case 3:
                    case 4:
                        // Indexes 2 to 4 divide the border into index + 1 equal bands each way.
                        // With a 300 by 420 border and index 2, the tiles are 100 by 140, and
                        // lines sit at offsets 98 and 198 across and 138 and 278 down.
                        double width = boundingBorder.Width / (cboPagePoster.SelectedIndex + 1);
                        double height = boundingBorder.Height / (cboPagePoster.SelectedIndex + 1);

                        for (int i = 1; i <= cboPagePoster.SelectedIndex; i++)
                        {
                            rect = new System.Windows.Shapes.Rectangle();
                            rect.Width = 430;
                            rect.Height = 4;
                            rect.Stroke = System.Windows.Media.Brushes.Black;
                            // Subtracting 2, half the 4-unit line thickness, centres each line on
                            // its tile boundary.
                            rect.Margin = new Thickness(0, height * i - 2, 0, 0);
                            rect.VerticalAlignment = VerticalAlignment.Top;
                            posterGrid.Children.Add(rect);

                            rect = new System.Windows.Shapes.Rectangle();
                            rect.Width = 4;
                            rect.Height = 430;
                            rect.Margin = new Thickness(width * i - 2, 0, 0, 0);
                            rect.HorizontalAlignment = HorizontalAlignment.Left;
                            rect.Stroke = System.Windows.Media.Brushes.Black;
                            posterGrid.Children.Add(rect);
                        }

                        // A second pass adds the 2-unit background bars, offset by 1 so they sit
                        // in the middle of each 4-unit line from the first pass. Because they are
                        // added later, they draw on top of those lines.
                        for (int i = 1; i <= cboPagePoster.SelectedIndex; i++)
                        {
                            rect = new System.Windows.Shapes.Rectangle();
                            rect.Width = 430;
                            rect.Height = 2;
                            rect.Fill = previewPane.Background;
                            rect.VerticalAlignment = VerticalAlignment.Top;
                            rect.Margin = new Thickness(0, height * i - 1, 0, 0);
                            posterGrid.Children.Add(rect);

                            //this one breaks poster line red dash into two.
                            rect = new System.Windows.Shapes.Rectangle();
                            rect.Width = 2;
                            rect.Height = 430;
                            rect.Fill = previewPane.Background;
                            rect.Margin = new Thickness(width * i - 1, 0, 0, 0);
                            rect.HorizontalAlignment = HorizontalAlignment.Left;
                            posterGrid.Children.Add(rect);
                        }
                        break;
                }
            }
        }

        private void applyClip()
        {
            // Every clip is the border rectangle inset 4 units on each side; a 300 by 420 border
            // gives Rect(4, 4, 292, 412). Each element gets its own RectangleGeometry.
            RectangleGeometry clipRect = new RectangleGeometry();
            clipRect.Rect = new Rect(4, 4, boundingBorder.Width - 8, boundingBorder.Height - 8);
            this.clipGrid.Clip = clipRect;

            RectangleGeometry clipRect2 = new RectangleGeometry();
            clipRect2.Rect = new Rect(4, 4, boundingBorder.Width - 8, boundingBorder.Height - 8);
            // paperGrid and envelopeGrid get zero margin and exactly the border size, so their
            // clip lines up with boundingBorder.
            paperGrid.Margin = new Thickness(0, 0, 0, 0);
            paperGrid.Width = boundingBorder.Width;
            paperGrid.Height = boundingBorder.Height;
            paperGrid.Clip = clipRect2;

            RectangleGeometry clipRect3 = new RectangleGeometry();
            clipRect3.Rect = new Rect(4, 4, boundingBorder.Width - 8, boundingBorder.Height - 8);
            envelopeGrid.Margin = new Thickness(0, 0, 0, 0);
            envelopeGrid.Width = boundingBorder.Width;
            envelopeGrid.Height = boundingBorder.Height;
            envelopeGrid.Clip = clipRect3;

            RectangleGeometry clipRect4 = new RectangleGeometry();
            clipRect4.Rect = new Rect(4, 4, boundingBorder.Width - 8, boundingBorder.Height - 8);
            wmRect.Clip = clipRect4;
        }

        /// <summary>
        /// Refreshes the preview after a layout change: it fits the border to the orientation,
        /// picks the spiral graphic, sizes the inner grids and clips, then shows the booklet, N-up
        /// or single-page view.
        /// </summary>
        private void adjustLayoutGrids()
        {
            // Width and height are swapped when the border's shape disagrees with the orientation;
            // a 300 by 420 border becomes 420 by 300 for landscape. A square border is never
            // swapped.
            if ((!IsPortraitLayout() && boundingBorder.Width < boundingBorder.Height) ||
                                        (IsPortraitLayout() && boundingBorder.Width > boundingBorder.Height))
            {
                //adjust boundingBorder
                double x = boundingBorder.Width;
                boundingBorder.Width = boundingBorder.Height;
                boundingBorder.Height = x;
            }
            // A spiral graphic appears only for two-sided printing without a booklet layout. For
            // portrait, flipping pages up moves it from the horizontal grid to the vertical one,
            // and landscape is the reverse.
            if ((bool)chkPrintOnBothSides.IsChecked)
            {
                if (cboBookletLayout.SelectedIndex == 0)
                {

                    if (!(bool)chkFlipPagesUp.IsChecked)
                    {
                        if (!IsPortraitLayout())
                        {
                            //portrait display landscape code
                            spiralHGrid.Visibility = System.Windows.Visibility.Hidden;
                            spiralVGrid.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            //portrait display portrait code
                            spiralHGrid.Visibility = System.Windows.Visibility.Visible;
                            spiralVGrid.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                    else
                    {
                        if (!IsPortraitLayout())
                        {
                            //portrait display landscape code
                            spiralHGrid.Visibility = System.Windows.Visibility.Visible;
                            spiralVGrid.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            //portrait display portrait code
                            spiralHGrid.Visibility = System.Windows.Visibility.Hidden;
                            spiralVGrid.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                else
                {
                    spiralHGrid.Visibility = System.Windows.Visibility.Hidden;
                    spiralVGrid.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                spiralHGrid.Visibility = System.Windows.Visibility.Hidden;
                spiralVGrid.Visibility = System.Windows.Visibility.Hidden;
            }

            // NUpGrid and envelopeGrid are set 20 units smaller than the border, but applyClip
            // then resizes envelopeGrid back to the full border size, so only NUpGrid keeps the
            // reduction.
            bookletGrid.Width = boundingBorder.Width;
            bookletGrid.Height = boundingBorder.Height;
            NUpGrid.Width = envelopeGrid.Width = boundingBorder.Width - 20;
            NUpGrid.Height = envelopeGrid.Height = boundingBorder.Height - 20;



            applyClip();

            // The top margin is half the pageGrid height plus half the border height, plus 25. For
            // example, pageGrid 500 and border 420 give 485.
            descPane.Margin = new Thickness(0, (pageGrid.Height + boundingBorder.Height) / 2 + 25, 0, 0);


            if (cboBookletLayout != null && cboBookletLayout.SelectedItem != null)
            {
                ComboBoxItem item = cboBookletLayout.SelectedItem as ComboBoxItem;
                // The tags Booklet and JapaneseBooklet show bookletGrid and hide every other view.
                // Any other tag falls through to the N-up and single-page choices.
                if (item != null && (item.Tag.ToString() == "Booklet" || item.Tag.ToString() == "JapaneseBooklet"))
                {
                    bookletGrid.Visibility = System.Windows.Visibility.Visible;
                    adjustBookletGrid();

                    NUpGrid.Visibility = paperGrid.Visibility = envelopeGrid.Visibility =
                        wmRect.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    bookletGrid.Visibility = System.Windows.Visibility.Hidden;
                    // More than one page per sheet shows NUpGrid and hides the paper, envelope and
                    // watermark views. The cast expects the N-up items to be IPrintSchemaNUpOption
                    // objects.
                    if (cboDocumentNUp != null && cboDocumentNUp.SelectedItem != null &&
                        ((IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem).PagesPerSheet > 1)
                    {
                        NUpGrid.Visibility = System.Windows.Visibility.Visible;
                        paperGrid.Visibility = envelopeGrid.Visibility =
                            wmRect.Visibility = System.Windows.Visibility.Hidden;
                        adjustNUpGrid();
                    }
                    else
                    {
                        NUpGrid.Visibility = System.Windows.Visibility.Hidden;

                        // The media option is read from PageMediaSizeFeature.Options at the combo
                        // box's SelectedIndex. The two lists must therefore stay in the same
                        // order, and the index must be valid.
                        IPrintSchemaPageMediaSizeOption media =
                            (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];

                        wmRect.Visibility = System.Windows.Visibility.Visible;

                        // Envelope sizes use envelopeGrid and all others use paperGrid; the
                        // watermark rectangle is shown with either single-page view.
                        if (IsEnvelopeSize(media))
                        {
                            paperGrid.Visibility = System.Windows.Visibility.Hidden;

                            envelopeGrid.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            paperGrid.Visibility = System.Windows.Visibility.Visible;

                            envelopeGrid.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
            }
            else
            {
                // With no booklet item selected, the same N-up and single-page choice is made as
                // in the branch above.
                bookletGrid.Visibility = System.Windows.Visibility.Hidden;
                if (cboDocumentNUp != null && cboDocumentNUp.SelectedItem != null &&
                    ((IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem).PagesPerSheet > 1)
                {
                    NUpGrid.Visibility = System.Windows.Visibility.Visible;
                    paperGrid.Visibility = envelopeGrid.Visibility =
                        wmRect.Visibility = System.Windows.Visibility.Hidden;
                    adjustNUpGrid();
                }
                else
                {
                    NUpGrid.Visibility = System.Windows.Visibility.Hidden;

                    IPrintSchemaPageMediaSizeOption media =
                        (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];

                    wmRect.Visibility = System.Windows.Visibility.Visible;

                    if (IsEnvelopeSize(media))
                    {
                        paperGrid.Visibility = System.Windows.Visibility.Hidden;

                        envelopeGrid.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        paperGrid.Visibility = System.Windows.Visibility.Visible;

                        envelopeGrid.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }

            // Poster dividers are redrawn after the resize so they follow the new border
            // dimensions.
            if (cboPagePoster.SelectedIndex > 0)
                displayPoster();

            UpdateSummary();
        }

        private void rdoLandscape_Checked(object sender, RoutedEventArgs e)
        {
            // Landscape centres the envelope horizontally. When a booklet layout is chosen, it
            // also turns flip pages up on before adjustLayoutGrids runs.
            envelopeGrid.HorizontalAlignment = HorizontalAlignment.Center;

            //if duplex and book, can't be the same
            if (cboBookletLayout.SelectedIndex > 0)
                chkFlipPagesUp.IsChecked = true;

            adjustLayoutGrids();
        }

        private void rdoPortrait_Checked(object sender, RoutedEventArgs e)
        {
            // Portrait aligns the envelope left and, with a booklet layout, clears flip pages up,
            // the opposite of the landscape case.
            envelopeGrid.HorizontalAlignment = HorizontalAlignment.Left;

            //if duplex and book, can't be the same
            if (cboBookletLayout.SelectedIndex > 0)
                chkFlipPagesUp.IsChecked = false;

            adjustLayoutGrids();
        }

        private void MarkFrameNo(double fontSizeBase)
        {
            // Row and column counts come from the grid definitions. A 1 by 1 grid gets no numbers
            // at all.
            int row = NUpGrid.RowDefinitions.Count;
            int col = NUpGrid.ColumnDefinitions.Count;

            //within the range
            if (row == 1 && col == 1)
                return;

            // bFirstTime stays true only while no label TextBlock exists, so labels are created
            // once and only renumbered on later calls.
            bool bFirstTime = true;
            // Children from index row*col onward are scanned, and each TextBlock found gets its
            // number from GetFrameNo using its own grid row and column.
            for (int child = row * col; child < NUpGrid.Children.Count; child++ ) 
            {
                if (NUpGrid.Children[child].GetType().Name == "TextBlock")
                {
                    int r = Grid.GetRow(NUpGrid.Children[child]);
                    int c = Grid.GetColumn(NUpGrid.Children[child]);
                    int frame = GetFrameNo(r, c, row, col);
                    TextBlock tb = NUpGrid.Children[child] as TextBlock;
                    if (tb != null)
                        tb.Text = frame.ToString();

                    bFirstTime = false;
                }
            }

            // Creates one centred blue label per cell, row by row, sized by fontSizeBase. A 2 by 3
            // grid gets six labels, all bold because it has fewer than 4 rows.
            if (bFirstTime)
            {
                for (uint r = 0; r < row; r++)
                    for (uint c = 0; c < col; c++)
                    {
                        TextBlock temp = new TextBlock();
                        temp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        temp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        temp.Foreground = System.Windows.Media.Brushes.Blue;

                         temp.FontSize = fontSizeBase;

                        if (row < 4)
                            temp.FontWeight = System.Windows.FontWeights.Bold;

                        int frame = GetFrameNo((int)r, (int)c, row, col);
                        temp.Text = frame.ToString();
                        Grid.SetColumn(temp, (int)c);
                        Grid.SetRow(temp, (int)r);

                        NUpGrid.Children.Add(temp);
                    }
            }
        }
        #endregion
    }

}
