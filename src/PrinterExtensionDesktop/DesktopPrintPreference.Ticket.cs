/*
 * Turns the window's controls into a print ticket. First it selects options on the feature helpers
 * by combo index, and then it edits the ticket XML for the private-namespace and nested features.
 * The XML helpers find psf:Feature elements by qualified name string, then replace or append
 * psf:Option, psf:Property and psf:ScoredProperty children. The driver's invalid-combination table
 * is parsed into parallel arrays of feature names and option indexes, resolved against the same
 * feature helpers.
 */
namespace PrinterExtensionDesktop
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;
    using Vallania.PrinterExtension.Helpers;
    using Vallania.PrinterExtension.Types;

    public partial class DesktopPrintPreference : Window
    {
        #region Collect Settings

        /// <summary>
        /// Apply the controls to the print ticket's features, then the vendor parts to its XML
        /// </summary>
        /// <param name="bSave">whether the modified ticket is written back</param>
        private void CollectSettings(bool bSave)
        {
            // Each index is taken to be an option index, which holds because FillCombo adds one
            // item per option in order, including the hidden custom size.
            SelectOption("PageMediaSize", cboPageMediaSize.SelectedIndex);
            SelectOption("PageMediaType", cboPageMediaType.SelectedIndex);
            SelectOption("PageBorderless", cboBorderless.SelectedIndex);
            SelectOption("PageOutputQuality", cboResolution.SelectedIndex);
            SelectOption("PageOutputColor", cboPrintInGrayscale.SelectedIndex);
            SelectOption("JobInputBin", cboDocumentInputBin.SelectedIndex);
            SelectOption("DocumentPageRanges", cboPagestoprint.SelectedIndex);
            SelectOption("PagePoster", cboPagePoster.SelectedIndex);
            SelectOption("DocumentBinding", cboBookletLayout.SelectedIndex);
            // Landscape adds 1 and rotate adds 2, so landscape with rotate selects option 3.
            SelectOption("PageOrientation", (rdoLandscape.IsChecked == true ? 1 : 0) + (rdoRotate.IsChecked == true ? 2 : 0));
            // Checked selects option 0 and unchecked selects option 1.
            SelectOption("JobScaleOffsetAlignment", chkCenter.IsChecked == true ? 0 : 1);
            SelectOption("JobHPMaxDpi", chkMaxDPI.IsChecked == true ? 1 : 0);

            string scaling = "None";
            // An explicit zoom, or a chosen paper size without scale-to-fit, uses the custom
            // square scale; scale-to-fit uses the imageable-area fit; anything else is None.
            if (rdoZoomPercentage.IsChecked == true || (rdoPrintDocumentOn.IsChecked == true && chkScaleToFit.IsChecked != true))
                scaling = "CustomSquare";
            else if (rdoPrintDocumentOn.IsChecked == true)
                scaling = "FitApplicationImageableSizeToPageImageableSize";
            PrintSchemaFeatureHelper scalingFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageScaling");
            if (scalingFeature != null)
                scalingFeature.SelectedOption = scalingFeature.Options.Find(option => option.Name == scaling);

            // The XML step runs after the helper selections.
            ModifyPrintTicketXml(bSave);
        }

        private void SelectOption(string featureName, int index)
        {
            PrintSchemaFeatureHelper feature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == featureName);
            // A -1 index (no selection) or one past the end leaves the feature's current option
            // unchanged.
            if (feature != null && index >= 0 && index < feature.Options.Count)
                feature.SelectedOption = feature.Options[index];
        }

        #endregion

        #region Ticket XML

        private void ModifyNUp()
        {
            XElement nup = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentNUp", psk));
            IPrintSchemaNUpOption selected = cboDocumentNUp.SelectedItem as IPrintSchemaNUpOption;
            if (nup != null && selected != null)
            {
                // The old option is dropped and rebuilt, so any scored properties it carried are
                // replaced by a single PagesPerSheet value.
                XElement option = nup.Element(psf + "Option");
                if (option != null)
                    option.Remove();
                option = new XElement(psf + "Option");
                option.SetAttributeValue("name", getQName(selected.Name, selected.XmlNamespace));
                addScoredProperty(option, getQName("PagesPerSheet", psk), selected.PagesPerSheet);
                // AddFirst keeps the option ahead of the nested features inside DocumentNUp.
                nup.AddFirst(option);

                XElement direction = nup.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PresentationDirection", psk));
                if (direction != null)
                    direction.Remove();
                ComboBoxItem directionItem = cboJobPresentationDirection.SelectedItem as ComboBoxItem;
                // A direction is written only for more than one page a sheet; a one-up ticket is
                // left with no PresentationDirection.
                if (selected.PagesPerSheet > 1 && directionItem != null)
                    addFeature(nup, getQName("PresentationDirection", psk), directionItem.Tag.ToString());
            }

            // Written whether or not the ticket has a DocumentNUp feature.
            SetTicketOption(getQName("JobNUpBorders", mti), getQName(chkNUpBorders.IsChecked == true ? "On" : "Off", mti));
        }

        private void ModifyDuplex()
        {
            // For manual duplex the ticket stays OneSided, and the requested edge goes in a
            // separate parameter instead.
            bool manualDuplex = (duplexInstalled != "Installed");
            string duplex = "OneSided";
            if (chkPrintOnBothSides.IsChecked == true && !manualDuplex)
                duplex = (chkFlipPagesUp.IsChecked == true) ? "TwoSidedShortEdge" : "TwoSidedLongEdge";

            SetTicketOption(getQName("JobDuplexAllDocumentsContiguously", psk), getQName(duplex, psk));
            SetTicketOption(getQName("JobFlipPageUp", mti), getQName(chkFlipPagesUp.IsChecked == true ? "On" : "Off", mti));

            // without a duplex unit the driver prints one side and asks the user to turn the pages over
            if (chkPrintOnBothSides.IsChecked == true && manualDuplex)
                AddParameterInit(getQName("JobManualDuplex", mti), chkFlipPagesUp.IsChecked == true ? "ShortEdge" : "LongEdge");
        }

        private void ModifyDocumentBinding()
        {
            PrintSchemaFeatureHelper bindingFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBinding");
            if (bindingFeature != null && cboBookletLayout.SelectedIndex >= 0)
            {
                IPrintSchemaOption option = bindingFeature.Options[cboBookletLayout.SelectedIndex];
                SetTicketOption(getQName("DocumentBinding", psk), getQName(option.Name, option.XmlNamespace));
            }
        }

        private void ModifyInserts()
        {
            ModifyInsert("DocumentCoverFront", FrontCoverMediaType, FrontCoverInputBin, null, null);
            ModifyInsert("DocumentCoverBack", BackCoverMediaType, BackCoverInputBin, null, null);
            ModifyInsert("DocumentBlankSheetException1", InsertsEmptyMediaType, InsertsEmptyInputBin, "InsertEmptyPagesList", InsertEmptyPagesList);
            ModifyInsert("DocumentMediaException1", InsertsPrintMediaType, InsertsPrintInputBin, "InsertPrintPagesList", InsertPrintPagesList);
        }

        // the media type and input bin of a cover or insert, and its page list
        private void ModifyInsert(string featureName, string mediaType, string inputBin, string pagesName, string pages)
        {
            XElement feature = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName(featureName, mti));
            // Nothing changes when the ticket lacks the feature or the shortcut defined no media
            // type for it.
            if (feature == null || mediaType == null)
                return;

            // Nested features are cleared first, so repeated saves replace the media type and bin
            // rather than adding copies.
            feature.Elements(psf + "Feature").Remove();
            addFeature(feature, getQName("PageMediaType", psk), mediaType);
            addFeature(feature, getQName("JobInputBin", psk), inputBin);
            if (pages != null)
                AddParameterInit(getQName(pagesName, mti), pages);
        }

        private void SetTicketOption(string featureName, string optionName)
        {
            // featureName must already be qualified, because it is compared with the name
            // attribute as written.
            XElement feature = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == featureName);
            if (feature == null)
                addFeature(xlTicket, featureName, optionName);
            else
                feature.Element(psf + "Option").SetAttributeValue("name", optionName);
        }

        private XElement createProperty(XElement parent, string name, string value)
        {
            XElement property = new XElement(psf + "Property");
            property.SetAttributeValue("name", name);
            // A null value produces a property holding only its name.
            if (value != null)
            {
                XElement xeValue = new XElement(psf + "Value", value);
                xeValue.SetAttributeValue(xsi + "type", "xsd:string");
                property.Add(xeValue);
            }
            parent.Add(property);
            return property;
        }

        private XElement addFeature(XElement parent, string featureName, string optionName)
        {
            XElement option = new XElement(psf + "Option");
            option.SetAttributeValue("name", optionName);
            XElement feature = new XElement(psf + "Feature", option);
            feature.SetAttributeValue("name", featureName);
            parent.Add(feature);
            return feature;
        }

        private void addScoredProperty(XElement option, string name, uint value)
        {
            // The number is written as a decimal string typed xsd:integer; for example, 4 pages
            // becomes "4".
            XElement xeValue = new XElement(psf + "Value", Convert.ToString(value));
            xeValue.SetAttributeValue(xsi + "type", "xsd:integer");
            XElement scoredProperty = new XElement(psf + "ScoredProperty", xeValue);
            scoredProperty.SetAttributeValue("name", name);
            option.Add(scoredProperty);
        }

        /// <summary>
        /// Index of the ticket feature's option among the capabilities options
        /// </summary>
        private int getOptionIndex(XElement xlNode)
        {
            string optionName = xlNode.Element(psf + "Option").Attribute("name").Value;
            // Passing a null namespace uses the ticket's name attribute as is, already qualified.
            // The result is -1 when the capabilities lack the option.
            return getCapsOptions(xlNode.Attribute("name").Value, null).FindIndex(node => node.Attribute("name").Value == optionName);
        }

        private List<XElement> getCapsOptions(string featureName, XNamespace ns)
        {
            string name = (ns == null) ? featureName : getQName(featureName, ns);
            XElement feature = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == name);
            // A missing feature yields an empty list, so callers can iterate without a null check.
            return (feature == null) ? new List<XElement>() : feature.Elements(psf + "Option").ToList();
        }

        #endregion

        #region Invalid Combinations

        /// <summary>
        /// Read the driver's invalid-combination table: "Feature.Option,Feature.Option" entries separated by ';'
        /// </summary>
        private void LoadInvalidCombinations()
        {
            string table;
            try
            {
                // Any failure while reading the property is treated as an empty table, which gives
                // zero combinations and zero-length arrays.
                table = DriverPropertyBag.GetString("InvalidCombinations");
            }
            catch
            {
                table = "";
            }

            // Empty entries from a trailing or doubled ';' are skipped. For example,
            // "F1.O1,F2.O2;" yields one entry.
            string[] combinations = table.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            NumofInvalidCombinations = combinations.Length;
            InvalidP1Feature = new string[NumofInvalidCombinations];
            InvalidP1Index = new int[NumofInvalidCombinations];
            InvalidP2Feature = new string[NumofInvalidCombinations];
            InvalidP2Index = new int[NumofInvalidCombinations];
            InvalidP2Option = new string[NumofInvalidCombinations];

            for (int i = 0; i < NumofInvalidCombinations; i++)
            {
                // Each side is split at '.': the part before is the feature name and the part
                // after is the option name.
                string[] pair = combinations[i].Split(',');
                string[] p1 = pair[0].Split('.');
                string[] p2 = pair[1].Split('.');
                InvalidP1Feature[i] = p1[0];
                InvalidP1Index[i] = GetInvalidOptionIndex(p1[0], p1[1]);
                InvalidP2Feature[i] = p2[0];
                // The second side also keeps its option name as text, alongside the resolved
                // index.
                InvalidP2Option[i] = p2[1];
                InvalidP2Index[i] = GetInvalidOptionIndex(p2[0], p2[1]);
            }
        }

        private int GetInvalidOptionIndex(string featureName, string optionName)
        {
            PrintSchemaFeatureHelper feature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == featureName);
            // Gives -1 when either the feature or the option is missing, and otherwise the
            // position in the helper's option order, which is the combo order too.
            return (feature == null) ? -1 : feature.Options.FindIndex(option => option.Name == optionName);
        }

        #endregion
    }
}
