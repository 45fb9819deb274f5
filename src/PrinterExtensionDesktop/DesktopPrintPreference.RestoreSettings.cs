/*
 * Restores the dialog's controls and print-schema feature selections from one saved shortcut
 * element. For a user shortcut, the print ticket is read as XML from the printer queue's property
 * bag under the shortcut's name and stored in xlTicket. Factory-default and preset shortcuts go
 * through LoadDefault instead, and presets then through LoadPresetShortcut. The ticket's top-level
 * Feature elements are then walked in document order. Each recognised feature either sets a combo
 * box, check box, radio button or slider, or sets SelectedOption on the matching entry in
 * PrintSchemaHelperSource.Features; cover and insert features also copy the current media type and
 * input bin into fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace PrinterExtensionDesktop
{
  public partial class DesktopPrintPreference : Window
  {
    /// <summary>
    /// Applies one shortcut to the window. xlShortcut must carry a type attribute, and also a name
    /// attribute unless the type is factorydefault or preset. The walk below always reads xlTicket
    /// after the first branch, so when the queue is not installed it applies the ticket the window
    /// already held.
    /// </summary>
    private void restoreSettings(XElement xlShortcut)
    {
        string shortcutName;            
        // Set only when PrinterQueue's name exactly matches an installed printer; without a match,
        // no ticket is read from the queue.
        bool queueExist = false;

         // Any type other than the two built-in ones is treated as a user shortcut whose ticket is
         // stored in the queue's properties.
         if (xlShortcut.Attribute("type").Value != "factorydefault" && xlShortcut.Attribute("type").Value != "preset")
         {
             var installedPrintersCollection = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
             // Every installed printer is compared. The loop does not stop at a match, and a
             // second match only sets the flag again.
             foreach (var printer in installedPrintersCollection)
             {
                 if (printer.ToString() == PrinterQueue.Name)
                     queueExist = true;
             }

             // The shortcut name is the key under which the ticket text was stored in the property
             // bag.
             shortcutName = xlShortcut.Attribute("name").Value;
             if (queueExist)
             {
                 var deviceSettings = PrinterQueue.GetProperties();
                 try
                 {
                     // The stored text holds its quotes as &quot; entities, which are turned back
                     // into double quotes before XElement.Parse. A missing key or text that is not
                     // well-formed XML ends in the catch below.
                     xlTicket = XElement.Parse(deviceSettings.GetString(shortcutName).Replace("&quot;", "\""));
                 }
                 catch
                 {
                     // Returns before anything is applied, so a ticket that cannot be read leaves
                     // xlTicket and every control as they were.
                     return;
                 }    
             }           
         }
         else
         {
             // LoadDefault runs first so that a preset is layered on top of the default state. The
             // walk below then reads xlTicket as it stands after these calls.
             LoadDefault();
             if(xlShortcut.Attribute("type").Value == "preset")
                 LoadPresetShortcut(xlShortcut);
         }          

        // Bound to the current ticket root, but deferred. The ParameterInit children are only
        // enumerated when the CustomSquare branch looks for PageScalingScale.
        var liJobSettings = from c in xlTicket.Elements(psf + "ParameterInit")
                            select c;

        // Only direct Feature children of the root are included. Nested features, such as
        // TargetMediaSize inside PageScaling, are read from their parent node further down.
        var xlTicketFeatures = from c in xlTicket.Elements(psf + "Feature")
                                  select c;

        // Each node goes to at most one branch of the if/else chain, matched by the qualified name
        // getQName builds; names that match no branch are skipped. Branches that read
        // xlNode.Element(psf + "Option") expect that child and its name attribute to exist.
        foreach (var xlNode in xlTicketFeatures)
        {
            if (xlNode.Attribute("name").Value == getQName("JobUserResolution", mti))
            {
                // JobUserResolution and PageOutputQuality both drive cboResolution, so whichever
                // appears later in the ticket sets the value shown.
                cboResolution.SelectedIndex = getOptionIndex(xlNode); 
            }
            else if(xlNode.Attribute("name").Value == getQName("PageMediaSize", psk))
            {
                // Finds the position of the ticket's size in xlPageMediaSizeOptions, which the
                // combo box index follows. For example, a size that is the third entry stops the
                // loop with iCounter at 2, which selects index 2.
                var iCounter = 0;
                var xlSelectedSize = xlNode.Element(psf + "Option").Attribute("name").Value;

                foreach (var xlPageMediaSizeElement in xlPageMediaSizeOptions)
                {
                    var xlPageMediaSizeName = xlPageMediaSizeElement.Attribute("name").Value;
                    if (xlSelectedSize == xlPageMediaSizeName)
                    {
                        break;
                    }
                    iCounter++;
                }

                cboPageMediaSize.SelectedIndex = iCounter;
            }
            else if(xlNode.Attribute("name").Value == getQName("DocumentNUp", psk))
            {
                cboDocumentNUp.SelectedIndex = getOptionIndex(xlNode);
            }            
            else if(xlNode.Attribute("name").Value == getQName("JobDuplexAllDocumentsContiguously", psk))
            {
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;                
                
                // The check boxes are updated only when the printer's capabilities include
                // JobDuplexAllDocumentsContiguously; otherwise the ticket's duplex option is
                // ignored.
                var JobDuplexAllDocumentsContiguouslyFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobDuplexAllDocumentsContiguously");
                
                if (JobDuplexAllDocumentsContiguouslyFeature != null)
                {
                    // TwoSidedLongEdge checks both-sides with flip unchecked, and
                    // TwoSidedShortEdge checks both.
                    if (xlSelectedOption == getQName("TwoSidedLongEdge", psk))
                    {
                        chkPrintOnBothSides.IsChecked = true;
                        chkFlipPagesUp.IsChecked = false;
                    }
                    else if(xlSelectedOption == getQName("TwoSidedShortEdge", psk))
                    {
                        chkPrintOnBothSides.IsChecked = true;
                        chkFlipPagesUp.IsChecked = true;
                    }
                    else
                    {
                        chkPrintOnBothSides.IsChecked = false;
                        // Any other option clears both-sides and disables the flip box without
                        // changing its checked state.
                        chkFlipPagesUp.IsEnabled = false;
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("DocumentCoverFront", mti))
            {
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;              

                // As with duplex, the cover is applied only when the capabilities list it.
                var documentCoverFrontFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentCoverFront");
                
                if (documentCoverFrontFeature != null)
                {
                    // Selects the capability option whose qualified name equals the ticket's. If
                    // none matches, the selection, the cover fields and the special-page list are
                    // left unchanged.
                    foreach (var item in documentCoverFrontFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            documentCoverFrontFeature.SelectedOption = item;
                            // The cover's media type and input bin come from whatever
                            // PageMediaType and JobInputBin options are selected at this moment,
                            // not from this ticket node. They therefore depend on what was
                            // selected before this feature was reached.
                            var pageMediaTypeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
                            FrontCoverMediaType = getQName(pageMediaTypeFeature.SelectedOption.Name, pageMediaTypeFeature.SelectedOption.XmlNamespace);

                            var jobInputBinFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
                            FrontCoverInputBin = getQName(jobInputBinFeature.SelectedOption.Name, jobInputBinFeature.SelectedOption.XmlNamespace);          

                            // Called only after the cover option and both cover fields have been
                            // assigned.
                            mark_unmark_listSpecialPages();

                            break;
                        }
                    }
                }                
            }
            else if (xlNode.Attribute("name").Value == getQName("DocumentCoverBack", mti))
            {
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;

                // Mirrors the front-cover branch, but writes the BackCover fields.
                var documentCoverBackFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentCoverBack");

                if (documentCoverBackFeature != null)
                {
                    foreach (var item in documentCoverBackFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            documentCoverBackFeature.SelectedOption = item;
                            var pageMediaTypeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
                            BackCoverMediaType = getQName(pageMediaTypeFeature.SelectedOption.Name, pageMediaTypeFeature.SelectedOption.XmlNamespace);

                            var jobInputBinFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
                            BackCoverInputBin = getQName(jobInputBinFeature.SelectedOption.Name, jobInputBinFeature.SelectedOption.XmlNamespace);

                            mark_unmark_listSpecialPages();

                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("DocumentBlankSheetException1", mti))
            {
                // Unlike the covers, no option is read from the ticket node here. The feature's
                // presence in the ticket, plus the capability, is enough to capture the current
                // media type and input bin.
                var documentBlankSheetException1Feature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBlankSheetException1");

                if (documentBlankSheetException1Feature != null)
                {
                    var pageMediaTypeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
                    InsertsEmptyMediaType = getQName(pageMediaTypeFeature.SelectedOption.Name, pageMediaTypeFeature.SelectedOption.XmlNamespace);

                    var jobInputBinFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
                    InsertsEmptyInputBin = getQName(jobInputBinFeature.SelectedOption.Name, jobInputBinFeature.SelectedOption.XmlNamespace);

                    // After a restore, the blank-insert page list always starts empty; this branch
                    // never fills it from the ticket.
                    InsertEmptyPagesList = "";

                    mark_unmark_listSpecialPages();
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("DocumentMediaException1", mti))
            {
                // Printed inserts follow the blank-insert rule, using the InsertsPrint fields and
                // clearing InsertPrintPagesList.
                var documentMediaException1Feature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentMediaException1");

                if (documentMediaException1Feature != null)
                {
                    var pageMediaTypeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
                    InsertsPrintMediaType = getQName(pageMediaTypeFeature.SelectedOption.Name, pageMediaTypeFeature.SelectedOption.XmlNamespace);

                    var jobInputBinFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
                    InsertsPrintInputBin = getQName(jobInputBinFeature.SelectedOption.Name, jobInputBinFeature.SelectedOption.XmlNamespace);

                    InsertPrintPagesList = "";

                    mark_unmark_listSpecialPages();
                }
            }

            else if(xlNode.Attribute("name").Value == getQName("JobScaleOffsetAlignment", mti))
            {
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;

                // This is a substring test: any option name containing Center checks the box, and
                // every other option unchecks it.
                if (xlSelectedOption.Contains("Center"))
                    chkCenter.IsChecked = true;
                else
                    chkCenter.IsChecked = false;                
            }
            else if (xlNode.Attribute("name").Value == getQName("PageScaling", psk))
            {
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;

                var pageScalingFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageScaling");

                if (pageScalingFeature != null)
                {

                    // TargetMediaSize is a sub-feature nested inside the PageScaling node.
                    // FirstOrDefault gives null when the ticket has none.
                    var xlTargetMediaSize = xlNode.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("TargetMediaSize", mti));
                    string TargetMediaSizeValue = "";
                    if (xlTargetMediaSize != null)
                    {
                        TargetMediaSizeValue = xlTargetMediaSize.Element(psf + "Option").Attribute("name").Value;
                        // The TargetMediaSize field changes only when the ticket carries a target
                        // size; otherwise it keeps its earlier value.
                        TargetMediaSize = TargetMediaSizeValue;
                    }
                    else
                        TargetMediaSizeValue = "psk:NorthAmericaLetter";

                    // Selects the cboPrintDocumentOn entry whose Tag text equals TargetMediaSize.
                    // The combo box is left alone for option None, when there is no target size,
                    // or when no item's Tag matches.
                    if (xlTargetMediaSize != null && xlSelectedOption != getQName("None", psk))
                    {
                        //find related printed on item
                        object tagValue = null;
                        for (int idx = 0; idx < cboPrintDocumentOn.Items.Count; idx++)
                        {
                            var lbi = cboPrintDocumentOn.Items[idx] as System.Windows.Controls.ComboBoxItem;
                            if (null != lbi)
                            {
                                tagValue = lbi.Tag;
                                if (tagValue != null && TargetMediaSize == tagValue.ToString())
                                {
                                    cboPrintDocumentOn.SelectedIndex = idx;
                                    break;
                                }
                            }
                        }
                    }

                    // Fitting the application's imageable area to the page's is shown as print-on
                    // with scale-to-fit checked and the zoom reset to 100.
                    if (xlSelectedOption == getQName("FitApplicationImageableSizeToPageImageableSize", mti))
                    {
                        rdoPrintDocumentOn.IsChecked = true;
                        chkScaleToFit.IsChecked = true;
                        sliderZoom.Value = 100;
                    }
                    else if (xlSelectedOption == getQName("CustomSquare", psk))
                    {
                        // Repeats the xlTargetMediaSize lookup. A CustomSquare with a target size
                        // means print-on without fitting at 100 percent; one without a target size
                        // means a plain percentage zoom.
                        var xlTargetMediaSizeSet = xlNode.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("TargetMediaSize", mti));
                        if (xlTargetMediaSizeSet != null)
                        {
                            rdoPrintDocumentOn.IsChecked = true;
                            chkScaleToFit.IsChecked = false;
                            sliderZoom.Value = 100;
                        }
                        else
                        {
                            rdoZoomPercentage.IsChecked = true;
                            // Uses the deferred ParameterInit query; the first PageScalingScale
                            // parameter found ends the search.
                            foreach (var item in liJobSettings)
                            {
                                if (item.Attribute("name").Value == getQName("PageScalingScale", psk))
                                {
                                    // The slider takes the parameter's text as an integer, so a
                                    // value of 75 gives a 75 percent zoom. Without the parameter
                                    // the slider keeps its value, and text Convert.ToInt32 cannot
                                    // parse throws out of this method.
                                    sliderZoom.Value = Convert.ToInt32(item.Value);
                                    break;
                                }
                            }                            
                        }   
                    }
                    else if (xlSelectedOption == getQName("None", psk))
                    {
                        // Option None selects the no-zoom radio button and checks scale-to-fit;
                        // the slider is not touched. Any other scaling option leaves all three
                        // scaling controls as they were.
                        rdoZoomNone.IsChecked = true;
                        chkScaleToFit.IsChecked = true;
                    }                                                                             
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("PageMediaType", psk))
            {
                // Media type, color, borderless and quality each map straight to a combo box index
                // through getOptionIndex on the whole feature node.
                cboPageMediaType.SelectedIndex = getOptionIndex(xlNode);
            }
            else if (xlNode.Attribute("name").Value == getQName("PageOutputColor", psk))
            {
                cboPrintInGrayscale.SelectedIndex = getOptionIndex(xlNode);
            }
            else if (xlNode.Attribute("name").Value == getQName("PageBorderless", psk))
            {
                cboBorderless.SelectedIndex = getOptionIndex(xlNode);
            }
            else if (xlNode.Attribute("name").Value == getQName("PageOutputQuality", psk))
            {
                cboResolution.SelectedIndex = getOptionIndex(xlNode);
            }    
        
            else if (xlNode.Attribute("name").Value == getQName("DocumentBinding", psk))
            {
                var bindingFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBinding");
                // When the printer has no binding capability, continue moves on to the next ticket
                // feature, so InitBinding is not called.
                if (bindingFeature == null) continue;

                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                foreach (var item in bindingFeature.Options)
                {
                    if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                    {
                        // Matching is by qualified name; the first matching option wins.
                        bindingFeature.SelectedOption = item;
                        break;
                    }
                }

                // InitBinding(false) runs even when no option matched, with the previous
                // SelectedOption still in place.
                InitBinding(false);
            }
            else if (xlNode.Attribute("name").Value == getQName("PageGeneralEdgeControl", mti))
            {
                // This and the following mti features share one pattern. The capability's
                // SelectedOption is set to the option whose qualified name equals the ticket's,
                // and no control is set directly; an unknown option or an absent capability leaves
                // the previous selection as it was.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var generalEdgeControlFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageGeneralEdgeControl");
                if (generalEdgeControlFeature != null)
                {
                    foreach (var item in generalEdgeControlFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            generalEdgeControlFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("PageGeneralHalftone", mti))
            {
                // General halftone follows the edge-control pattern, and the loop stops at the
                // first qualified-name match.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var generalHalftoneFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageGeneralHalftone");
                if (generalHalftoneFeature != null)
                {
                    foreach (var item in generalHalftoneFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            generalHalftoneFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("PageTextHalftone", mti))
            {
                // Text halftone follows the same pattern.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var textHalftoneFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageTextHalftone");
                if (textHalftoneFeature != null)
                {
                    foreach (var item in textHalftoneFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            textHalftoneFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("PageTextGrays", mti))
            {
                // Text grays follow the same pattern.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var textGraysFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageTextGrays");
                if (textGraysFeature != null)
                {
                    foreach (var item in textGraysFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            textGraysFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("PageGraphicsHalftone", mti))
            {
                // Graphics halftone follows the same pattern.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var graphicsHalftoneFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageGraphicsHalftone");
                if (graphicsHalftoneFeature != null)
                {
                    foreach (var item in graphicsHalftoneFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            graphicsHalftoneFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("PageGraphicsGrays", mti))
            {
                // Graphics grays follow the same pattern.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var graphicsGraysFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageGraphicsGrays");
                if (graphicsGraysFeature != null)
                {
                    foreach (var item in graphicsGraysFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            graphicsGraysFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("PageImageHalftone", mti))
            {
                // Image halftone follows the same pattern.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var imageHalftoneFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageImageHalftone");
                if (imageHalftoneFeature != null)
                {
                    foreach (var item in imageHalftoneFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            imageHalftoneFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("PageImageGrays", mti))
            {
                // Image grays follow the same pattern.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var imageGraysFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageImageGrays");
                if (imageGraysFeature != null)
                {
                    foreach (var item in imageGraysFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            imageGraysFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("DocumentInkSaturation", mti))
            {
                // Ink saturation is applied the same way; only the capability's selection changes.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var documentInkSaturationFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentInkSaturation");
                if (documentInkSaturationFeature != null)
                {
                    foreach (var item in documentInkSaturationFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            documentInkSaturationFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("DocumentInkDryTime", mti))
            {
                // Ink dry time is applied the same way; only the capability's selection changes.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var documentInkDryTimeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentInkDryTime");
                if (documentInkDryTimeFeature != null)
                {
                    foreach (var item in documentInkDryTimeFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            documentInkDryTimeFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
            else if (xlNode.Attribute("name").Value == getQName("DocumentBlackInkSpread", mti))
            {
                // Black ink spread, the last recognised feature, is applied the same way. Any
                // later feature name falls through the chain and is ignored.
                var xlSelectedOption = xlNode.Element(psf + "Option").Attribute("name").Value;
                var documentBlackInkSpreadFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBlackInkSpread");
                if (documentBlackInkSpreadFeature != null)
                {
                    foreach (var item in documentBlackInkSpreadFeature.Options)
                    {
                        if (getQName(item.Name, item.XmlNamespace) == xlSelectedOption)
                        {
                            documentBlackInkSpreadFeature.SelectedOption = item;
                            break;
                        }
                    }
                }
            }
        }      
    }
  }
}
