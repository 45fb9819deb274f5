/*
 * Rebuilds parts of the print ticket in xlTicket from the dialog's controls and refreshes the
 * settings summary. Scaling changes regenerate nested features under the ticket's PageScaling
 * feature, copying the target paper's width and height from the capabilities document xlCaps. The
 * JobVars property is recreated from scratch with the current shortcut name, and the summary pane
 * is refilled slot by slot from the checked options. Saving first calls CollectSettings so the
 * written file matches the current control state rather than a stale ticket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace PrinterExtensionDesktop
{
   public partial class DesktopPrintPreference :
     System.Windows.Window,
     System.ComponentModel.INotifyPropertyChanged
   {
      private void ModifyPageScaling()
      {
         // Every Feature child is expected to carry a name attribute, because the lookup
         // dereferences it directly. If the ticket has no PageScaling feature, the method changes
         // nothing.
         XElement xe1 = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PageScaling", psk));
         XElement xe2 = null;
         if (xe1 != null)
         {
            XElement removeElement;
            // The nested ScaleOffsetAlignment and TargetMediaSize features are removed before any
            // branch runs, so repeated calls never pile up duplicates. For the None option, they
            // simply stay removed.
            removeElement = xe1.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("ScaleOffsetAlignment", psk));
            if (removeElement != null)
               removeElement.Remove();
            removeElement = xe1.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("TargetMediaSize", mti));
            if (removeElement != null)
               removeElement.Remove();
            XElement xeOption = xe1.Element(psf + "Option");
            if ((xeOption != null) && (xeOption.Attribute("name").Value == getQName("None", psk)))
            {
               // No scaling, nothing to do!
               return;
            }
            else if ((xeOption != null) && (xeOption.Attribute("name").Value == getQName("CustomSquare", psk)))
            {
               // We need to add PageScalingScale ParameterInit and PageScaling/TargetMediaSize Feature
               if (rdoZoomPercentage.IsChecked == true)
               {
                  // The slider value is truncated, not rounded, so 87.9 becomes a scale of 87.
                  AddParameterInit(getQName("PageScalingScale", psk), (int)sliderZoom.Value);
               }
               else
               {
                  // ignore PageScalingScale
                  AddParameterInit(getQName("PageScalingScale", psk), 100);
                  // When a custom square is used without a zoom percentage, the scale is pinned at
                  // 100 and a TargetMediaSize feature is added instead. The page is then fitted to
                  // the chosen paper size rather than zoomed.
                  xe2 = addFeature(xe1, getQName("TargetMediaSize", mti), TargetMediaSize);
               }
            }
            else if ((xeOption != null) && (xeOption.Attribute("name").Value == getQName("FitApplicationImageableSizeToPageImageableSize", mti)))
            {
               // We need to add PageScaling/TargetMediaSize Feature
               xe2 = addFeature(xe1, getQName("TargetMediaSize", mti), TargetMediaSize);
            }

            // xe2 is only set when a TargetMediaSize feature was added above. Otherwise, no media
            // dimensions are copied.
            if (xe2 != null)
            {
               XElement mediaSizeCaps = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PageMediaSize", psk));
               // TargetMediaSize has option nodes with custom type for every media size defined in xlCaps
               if (mediaSizeCaps != null)
               {
                  xeOption = xe2.Element(psf + "Option");
                  // The capability option is matched by the TargetMediaSize field's value, so that
                  // field must hold a full qualified option name as it appears in xlCaps.
                  XElement xeMSOption = mediaSizeCaps.Elements(psf + "Option").FirstOrDefault(node => node.Attribute("name").Value == TargetMediaSize);
                  if (xeMSOption != null)
                  {
                     XElement msW = xeMSOption.Elements(psf + "ScoredProperty").FirstOrDefault(node => node.Attribute("name").Value == getQName("MediaSizeWidth", psk));
                     if (msW != null)
                        addScoredProperty(xeOption, getQName("MediaSizeWidth", mti), Convert.ToUInt32(msW.Value));
                     XElement msH = xeMSOption.Elements(psf + "ScoredProperty").FirstOrDefault(node => node.Attribute("name").Value == getQName("MediaSizeHeight", psk));
                     if (msH != null)
                        addScoredProperty(xeOption, getQName("MediaSizeHeight", mti), Convert.ToUInt32(msH.Value));
                  }
               }
            }
         }
      }

      private void AddJobVars()
      {
         // Any existing JobVars property is dropped and rebuilt, so each call leaves exactly one
         // JobVars property.
         XElement removeElement = xlTicket.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobVars", mti));
         if (removeElement != null)
            removeElement.Remove();
         XElement xeJobVars = createProperty(xlTicket, getQName("JobVars", mti), null);

         createProperty(xeJobVars, getQName("DataType", mti), "String");

         ListBoxItem lbiSelected = listPrintingShortcuts.SelectedItem as ListBoxItem;
         XElement selectedShortcutXE = lbiSelected != null ? lbiSelected.Tag as XElement : null;
         // Because && binds tighter than ||, this reads as "nothing selected, or (a photo-border
         // shortcut, or a custom one whose parent is one) and conflicts were accepted". The
         // SelectedIndex test short-circuits, so selectedShortcutXE is not dereferenced when there
         // is no selection. The parent attribute is read only for custom shortcuts.
         if (listPrintingShortcuts.SelectedIndex < 0 || ((selectedShortcutXE.Attribute("name").Value == "_PhotoWhiteBorders" || selectedShortcutXE.Attribute("name").Value == "_PhotoPrintingBorderless") || (selectedShortcutXE.Attribute("type").Value == "custom" && (selectedShortcutXE.Attribute("parent").Value == "_PhotoPrintingBorderless" || selectedShortcutXE.Attribute("parent").Value == "_PhotoWhiteBorders"))) && bConflictsAccepted)
         {
            createProperty(xeJobVars, getQName("ShortcutName", mti), "_FactoryDefaults");
         }
         else
         {
            // This branch is reached only with a selection present, so the selected item's Tag is
            // used as the shortcut element.
            createProperty(xeJobVars, getQName("ShortcutName", mti), selectedShortcutXE.Attribute("name").Value);
         }
      }
      private void UpdateSummary()
      {
         descStr2.Text = "";
         int paneIndex = 0;

         // clear summary area
         paneIndex = 1;
         // Child 0 of descPane is never touched. Only the slots from index 1 onward are cleared
         // and reused.
         for (; paneIndex < descPane.Children.Count; paneIndex++)
         {
            TextBlock textControl = descPane.Children[paneIndex] as TextBlock;
            if (textControl != null)
               textControl.Text = "";
         }

         // Each true condition below takes the next slot in turn. For example, with reverse order
         // and long-edge duplex checked, slot 1 gets the reverse text and slot 2 gets the
         // long-edge text. The index advances even if that child is not a TextBlock.
         paneIndex = 1;

         // Reverse order
         if (chkReverse.IsChecked == true)
         {
            TextBlock textControl = descPane.Children[paneIndex++] as TextBlock;
            if (textControl != null)
               textControl.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_REVERSE");
         }

         // ZoomXXXXX
         if (rdoZoomPercentage.IsChecked == true)
         {
            TextBlock textControl = descPane.Children[paneIndex++] as TextBlock;
            if (textControl != null)
               textControl.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_SCALING");
         }

         // Booklet Layout
         if (cboBookletLayout != null)
         {
            if (cboBookletLayout.SelectedItem != null)
            {
               // Only booklet layout indices 1 and 2 add a summary line.
               if ((cboBookletLayout.SelectedIndex == 1) || (cboBookletLayout.SelectedIndex == 2))
               {
                  TextBlock textControl = descPane.Children[paneIndex++] as TextBlock;
                  if (textControl != null)
                     textControl.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_BOOKLET");
               }
            }
         }

         // SHORTEDGE
         if ((chkPrintOnBothSides.IsChecked == true && chkFlipPagesUp.IsChecked == true))
         {
            // Short edge and long edge are mutually exclusive, so at most four slots (indices 1 to
            // 4) are used. descPane must hold that many children. If chkFlipPagesUp is
            // indeterminate (null), neither edge line is shown.
            TextBlock textControl = descPane.Children[paneIndex++] as TextBlock;
            if (textControl != null)
               textControl.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_SHORT_EDGE");
         }

         // LONGEDGE
         if ((chkPrintOnBothSides.IsChecked == true && chkFlipPagesUp.IsChecked == false))
         {
            TextBlock textControl = descPane.Children[paneIndex++] as TextBlock;
            if (textControl != null)
               textControl.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_LONG_EDGE");
         }
      }

      /// <summary>
      /// Settings are collected before saving so the file on disk reflects the controls, not
      /// whatever the ticket held earlier.
      /// </summary>
      private void saveSettings(string saveFileName)
      {
         // update the underlying ticket
         CollectSettings(false);

         // save the print ticket
         xlTicket.Save(saveFileName);
      }
   }
}
