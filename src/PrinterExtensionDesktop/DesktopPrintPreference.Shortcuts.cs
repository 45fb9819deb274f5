/*
 * Fills the shortcut list from the queue's "Shortcuts" XML and selects the entry named by the
 * ticket's JobVars/ShortcutName property, or else the first entry. A pick the user makes refills
 * the shortcut pane's size and duplex lists and passes the Shortcut element to restoreSettings.
 * LoadDefault replaces xlTicket and LoadPresetShortcut edits it in place, so a preset lands on the
 * factory default only if LoadDefault runs first. The pane handlers copy each choice into the
 * matching main control.
 */
namespace PrinterExtensionDesktop
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;

    public partial class DesktopPrintPreference : Window
    {
        #region Printing Shortcuts

        // the shortcut list of the queue: factory default, presets and customs; the ticket names the current one
        private void InitPrintingShortcuts()
        {
            // The XML must be well formed and each Shortcut needs displayName and name attributes,
            // or Parse or the .Value reads below throw.
            XElement xlShortcuts = XElement.Parse(PrinterQueue.GetProperties().GetString("Shortcuts"));
            XElement jobVars = xlTicket.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobVars", mti));
            // Without JobVars or ShortcutName, shortcutName stays null and no item is matched.
            XElement shortcutName = (jobVars == null) ? null : jobVars.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("ShortcutName", mti));

            listPrintingShortcuts.Items.Clear();
            foreach (XElement xlShortcut in xlShortcuts.Elements("Shortcut"))
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = xlShortcut.Attribute("displayName").Value;
                item.Tag = xlShortcut;
                listPrintingShortcuts.Items.Add(item);
                // If several shortcuts share the name, the last one stays selected; these
                // selections raise SelectionChanged, but the handler returns unless the list has
                // keyboard focus.
                if (shortcutName != null && shortcutName.Value == xlShortcut.Attribute("name").Value)
                    listPrintingShortcuts.SelectedItem = item;
            }
            if (listPrintingShortcuts.SelectedIndex < 0)
                listPrintingShortcuts.SelectedIndex = 0;
        }

        private void listPrintingShortcuts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // only the user's pick restores a shortcut; a setting outside the shortcut just moves the selection
            ListBoxItem item = listPrintingShortcuts.SelectedItem as ListBoxItem;
            if (item == null || !listPrintingShortcuts.IsKeyboardFocusWithin)
                return;

            // the shortcut pane offers the shortcut's sizes and sides, then the settings follow the shortcut
            AddPSPaperSizes(cboSCPageMediaSize);
            AddDuplexPS(cboSCPrintOnBothSides);
            restoreSettings((XElement)item.Tag);
        }

        // the factory-default ticket that the driver holds
        private void LoadDefault()
        {
            xlTicket = XElement.Parse(DriverPropertyBag.GetString("FactoryDefaultTicket"));
        }

        // the preset's options on top of the factory default
        private void LoadPresetShortcut(XElement xlShortcut)
        {
            foreach (XElement xlOption in xlShortcut.Elements("Option"))
            {
                string featureName = xlOption.Attribute("feature").Value;
                // Matches on the ":" + name suffix, so any prefix works: option feature
                // "PageMediaSize" finds "ns:PageMediaSize". The first match wins, and a feature
                // the ticket lacks is skipped.
                XElement xlFeature = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value.EndsWith(":" + featureName));
                if (xlFeature != null)
                    xlFeature.Element(psf + "Option").SetAttributeValue("name", xlOption.Attribute("name").Value);
            }
        }

        #endregion

        #region Shortcut Pane

        private void cboSCPageMediaSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem scItem = cboSCPageMediaSize.SelectedItem as ComboBoxItem;
            if (scItem == null)
                return;
            // Pairs items by Tag equality, so both lists must tag a size alike; no match leaves
            // the main list unchanged, and several matches leave the last one selected.
            foreach (ComboBoxItem item in cboPageMediaSize.Items)
            {
                if (item.Tag.Equals(scItem.Tag))
                    cboPageMediaSize.SelectedItem = item;
            }
        }

        // pages per sheet and booklet layout of the shortcut pane
        private void cboSCDocumentNUp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox scCombo = (ComboBox)sender;
            // Any sender other than the booklet combo drives cboDocumentNUp.
            ComboBox mainCombo = (scCombo == cboSCBookletLayout) ? cboBookletLayout : cboDocumentNUp;
            // Copies the index, not the item, so both combos must list their options in the same
            // order; a cleared selection (-1), or index 3 against three items, changes nothing.
            if (scCombo.SelectedIndex >= 0 && scCombo.SelectedIndex < mainCombo.Items.Count)
                mainCombo.SelectedIndex = scCombo.SelectedIndex;
        }

        private void cboSCPrintOnBothSides_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem scItem = cboSCPrintOnBothSides.SelectedItem as ComboBoxItem;
            if (scItem == null)
                return;
            // Compares the caption with strings loaded without access marks. The none caption
            // clears both boxes, the short-edge caption checks both, and any other caption checks
            // both sides and clears flip.
            string content = scItem.Content.ToString();
            chkPrintOnBothSides.IsChecked = (content != GPDStrings.LoadString(false, "IDS_HPBOOKLET_NONE"));
            chkFlipPagesUp.IsChecked = (content == GPDStrings.LoadString(false, "IDS_PS_FLIP_SHORT_EDGE"));
        }

        #endregion
    }
}
