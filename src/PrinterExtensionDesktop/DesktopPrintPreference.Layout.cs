/*
 * Builds the whole WPF element tree of the printing-preferences window in code instead of markup.
 * Every control is a field created by its initializer, so all of them exist before the constructor
 * runs InitializeComponent. InitializeComponent subscribes the window events and calls one builder
 * for the preview pane and one for each settings tab. It then attaches the help and focus-tooltip
 * handlers and places the tab control, preview pane, button row and validation overlay in a
 * two-by-two grid that becomes the window content. The builders share no state beyond these fields
 * and nest each control through AddChildren.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// The printing-preferences window, its layout built in code
	/// </summary>
	public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
	{	
        #region Layout Elements

        /// <summary>
        /// Field initializers run before the constructor body, so every layout element already
        /// exists when the builder methods run, and they can wire and nest them in any order.
        /// </summary>
        internal Grid MainGrid = new Grid();
        /// <summary>
        /// Becomes the first column of MainGrid, which holds the tab control. Neither column is
        /// given a width here, so both start as equal star columns.
        /// </summary>
        internal ColumnDefinition SettingsPane = new ColumnDefinition();
        /// <summary>
        /// Spans both rows and both columns of MainGrid and is added to it last. When shown, it is
        /// therefore drawn over the tabs, the preview and the buttons.
        /// </summary>
        internal ValidationModalDialog ValidationModalDialog = new ValidationModalDialog();
        internal Grid previewPane = new Grid();
        internal Grid pageGrid = new Grid();
        internal Border boundingBorder = new Border();
        /// <summary>
        /// Tooltip content for the preview. It is attached to boundingBorder, so it covers all the
        /// preview layers inside it.
        /// </summary>
        internal TextBlock TT_PreviewImage = new TextBlock();
        internal Grid clipGrid = new Grid();
        internal Grid bookletGrid = new Grid();
        internal TextBlock txtBookletUp = new TextBlock();
        internal Grid gridBookletUp = new Grid();
        internal Rectangle wmBookletUp = new Rectangle();
        internal TextBlock txtBookletDown = new TextBlock();
        internal Grid gridBookletDown = new Grid();
        internal Rectangle wmBookletDown = new Rectangle();
        internal TextBlock txtBookletLeft = new TextBlock();
        internal Grid gridBookletLeft = new Grid();
        internal Rectangle wmBookletLeft = new Rectangle();
        internal TextBlock txtBookletRight = new TextBlock();
        internal Grid gridBookletRight = new Grid();
        internal Rectangle wmBookletRight = new Rectangle();
        internal Line dashBookletHorizontal = new Line();
        internal Line dashBookletVertical = new Line();
        internal Grid NUpGrid = new Grid();
        internal Grid spiralVGrid = new Grid();
        internal Grid SpiralVContentGrid = new Grid();
        internal Grid spiralHGrid = new Grid();
        internal Grid SpiralHContentGrid = new Grid();
        internal Grid paperGrid = new Grid();
        internal Grid contentGrid = new Grid();
        internal Grid captionGrid = new Grid();
        internal TextBlock txtPreviewCaption = new TextBlock();
        internal Grid pictGrid = new Grid();
        internal Rectangle RedBar = new Rectangle();
        internal Rectangle GreenBar = new Rectangle();
        internal Rectangle BlueBar = new Rectangle();
        internal Grid envelopeGrid = new Grid();
        internal Rectangle wmRect = new Rectangle();
        internal Rectangle boundingRect = new Rectangle();
        internal Grid posterGrid = new Grid();
        internal StackPanel descPane = new StackPanel();
        /// <summary>
        /// First of the five lines in descPane. The four lines after it have no fields, so code
        /// that writes them has to find them through descPane.Children at indexes 1 to 4.
        /// </summary>
        internal TextBlock descStr2 = new TextBlock();
        /// <summary>
        /// Placed in the third, auto-height row of previewPane, below the summary lines.
        /// </summary>
        internal TextBlock txtManualDuplex = new TextBlock();

        /// <summary>
        /// Added to the tab control first, so it is the leftmost tab.
        /// </summary>
        internal TabItem ShortCutsTab = new TabItem();
        internal Grid ShortCutsGrid = new Grid();
        internal TextBlock lblPrintingShortcutsDesc = new TextBlock();
        internal Label lblPrintingShortcuts = new Label();
        internal TextBlock TT_PS_Shortcut = new TextBlock();
        internal ListBox listPrintingShortcuts = new ListBox();
        internal Button btnSettingsSaveAs = new Button();
        internal TextBlock TT_PS_SaveAs = new TextBlock();
        internal Button btnSettingsDelete = new Button();
        internal TextBlock TT_PS_Delete = new TextBlock();
        internal Button btnSettingsReset = new Button();
        internal TextBlock TT_PS_Reset = new TextBlock();
        internal Label lblSCMediaSize = new Label();
        internal TextBlock txtSCPaperDim = new TextBlock();
        internal ComboBox cboSCPageMediaSize = new ComboBox();
        internal TextBlock TT_PS_PaperSize = new TextBlock();
        internal Label lblSCBorderless = new Label();
        internal ComboBox cboSCBorderless = new ComboBox();
        internal TextBlock TT_PS_Borderless = new TextBlock();
        internal Label lblSCPaperType = new Label();
        internal ComboBox cboSCPageMediaType = new ComboBox();
        internal TextBlock TT_PS_Papertype = new TextBlock();
        internal Label lblSCPrintOnBothSides = new Label();
        internal ComboBox cboSCPrintOnBothSides = new ComboBox();
        internal TextBlock TT_PS_PrintonBothsides = new TextBlock();
        internal Label lblSCPagesPerSheet = new Label();
        internal ComboBox cboSCDocumentNUp = new ComboBox();
        internal TextBlock TT_PS_PagesPerSheet = new TextBlock();
        internal Label lblSCBookletLayout = new Label();
        internal ComboBox cboSCBookletLayout = new ComboBox();
        internal Label lblSCRGBColor = new Label();
        internal ComboBox cboSCRGBColor = new ComboBox();
        internal Label lblSCPrintQuality = new Label();
        internal ComboBox cboSCResolution = new ComboBox();
        internal TextBlock TT_PS_PrintQuality = new TextBlock();
        internal Label lblSCColor = new Label();
        internal ComboBox cboSCColor = new ComboBox();
        internal TextBlock TT_PS_PrintInGrayscale = new TextBlock();

        internal TabItem PaperTab = new TabItem();
        internal Grid PaperGrid = new Grid();
        internal GroupBox groupPaperOptions = new GroupBox();
        internal Label lblMediaSize = new Label();
        internal TextBlock txtPaperDim = new TextBlock();
        internal ComboBox cboPageMediaSize = new ComboBox();
        internal TextBlock TT_PQ_PaperSize = new TextBlock();
        internal Button btnCustomSizes = new Button();
        internal TextBlock TT_PQ_Custom = new TextBlock();
        internal Label lblInputBin = new Label();
        internal ComboBox cboDocumentInputBin = new ComboBox();
        internal TextBlock TT_PQ_PaperSource = new TextBlock();
        internal Label lblPaperType = new Label();
        internal ComboBox cboPageMediaType = new ComboBox();
        internal TextBlock TT_PQ_Papertype = new TextBlock();
        internal GroupBox groupZoom = new GroupBox();
        internal RadioButton rdoZoomNone = new RadioButton();
        internal TextBlock TT_PQ_PrintOnActualSize = new TextBlock();
        internal RadioButton rdoPrintDocumentOn = new RadioButton();
        internal TextBlock TT_PQ_PrintDocumentOn = new TextBlock();
        internal ComboBox cboPrintDocumentOn = new ComboBox();
        internal CheckBox chkScaleToFit = new CheckBox();
        internal TextBlock TT_PQ_ScaleToFit = new TextBlock();
        internal RadioButton rdoZoomPercentage = new RadioButton();
        internal TextBlock TT_PQ_PercentageOfActualSize = new TextBlock();
        internal Label txtZoom = new Label();
        internal TextBox edZoom = new TextBox();
        internal Slider sliderZoom = new Slider();
        internal CheckBox chkCenter = new CheckBox();
        internal GroupBox groupBorderless = new GroupBox();
        internal ComboBox cboBorderless = new ComboBox();
        internal TextBlock TT_PQ_BorderlessPrinting = new TextBlock();
        internal StackPanel stBorderless = new StackPanel();
        internal GroupBox groupPrintQuality = new GroupBox();
        internal ComboBox cboResolution = new ComboBox();
        internal TextBlock TT_PQ_PrintQuality = new TextBlock();
        internal StackPanel stColorlok = new StackPanel();
        internal GroupBox groupColorOptions = new GroupBox();
        internal Label lblPrintInGrayscale = new Label();
        internal ComboBox cboPrintInGrayscale = new ComboBox();
        internal TextBlock TT_PQ_PrintInGrayscale = new TextBlock();

        internal TabItem LayoutTab = new TabItem();
        internal Grid FinishingGrid = new Grid();
        internal GroupBox groupDocumentOptions = new GroupBox();
        internal CheckBox chkPrintOnBothSides = new CheckBox();
        internal TextBlock TT_LT_PrintOnBothManually = new TextBlock();
        internal CheckBox chkFlipPagesUp = new CheckBox();
        internal TextBlock TT_LT_FlipOnShortEdge = new TextBlock();
        internal ComboBox cboPrintOnBothSides = new ComboBox();
        internal Label lblBookletLayout = new Label();
        internal ComboBox cboBookletLayout = new ComboBox();
        internal TextBlock TT_LT_BookletLayout = new TextBlock();
        internal ComboBox cboNupBorders = new ComboBox();
        internal Label lblPagesPerSheet = new Label();
        internal ComboBox cboDocumentNUp = new ComboBox();
        internal TextBlock TT_LT_PagesperSheet = new TextBlock();
        internal CheckBox chkNUpBorders = new CheckBox();
        internal TextBlock TT_LT_PageBorders = new TextBlock();
        internal Label txtNUpLayout = new Label();
        internal ComboBox cbo2UpLayout = new ComboBox();
        internal ComboBox cboJobPresentationDirection = new ComboBox();
        internal TextBlock TT_LT_PagesperSheetLayout = new TextBlock();
        internal GroupBox groupOrientation = new GroupBox();
        internal TextBlock groupOrientationTextBlock = new TextBlock();
        internal TextBlock TT_LT_Orientation = new TextBlock();
        internal RadioButton rdoPortrait = new RadioButton();
        internal RadioButton rdoLandscape = new RadioButton();
        internal RadioButton rdoNoRotate = new RadioButton();
        internal RadioButton rdoRotate = new RadioButton();

        internal TabItem AdvancedTab = new TabItem();
        internal GroupBox groupAdvanced = new GroupBox();
        internal CheckBox chkRLT = new CheckBox();
        internal TextBlock TT_AD_RealLifeTech = new TextBlock();
        internal CheckBox chkReverse = new CheckBox();
        internal TextBlock TT_AD_ReversePageOrder = new TextBlock();
        internal CheckBox chkBlackText = new CheckBox();
        internal CheckBox chkMaxDPI = new CheckBox();
        internal TextBlock TT_AD_PrintInMaxDPI = new TextBlock();
        internal Label LblPagestoprint = new Label();
        internal ComboBox cboPagestoprint = new ComboBox();
        internal TextBlock TT_AD_PagesToPrint = new TextBlock();
        internal Label LblPreserveLayout = new Label();
        internal ComboBox cboPreserveLayout = new ComboBox();
        internal Label LblTintTesting = new Label();
        internal ComboBox cboTintTesting = new ComboBox();
        internal Label LblRasterCompression = new Label();
        internal ComboBox cboRasterCompression = new ComboBox();
        internal ComboBox cboDummyNup = new ComboBox();
        internal ComboBox cboDummyptop = new ComboBox();
        internal ComboBox cboDummyMaxdpi = new ComboBox();
        internal ComboBox cboDummyResolution = new ComboBox();

        internal TabItem OtherTab = new TabItem();
        internal Grid OthersGrid = new Grid();
        internal GroupBox groupPoster = new GroupBox();
        internal ComboBox cboPagePoster = new ComboBox();
        internal ListBox listSpecialPages = new ListBox();

        internal Button AboutButton = new Button();
        internal TextBlock TT_PS_About = new TextBlock();
        internal Button OkButton = new Button();
        internal Button CancelButton = new Button();

        #endregion

        /// <summary>
        /// Does nothing beyond InitializeComponent, so the element tree and all event wiring are
        /// complete when the constructor returns.
        /// </summary>
        public DesktopPrintPreference()
        {
            InitializeComponent();
         
        }

        #region Layout

        /// <summary>
        /// Runs between BeginInit and EndInit. WPF raises Initialized at EndInit, so
        /// Window_Initialized, which is subscribed first, still fires and finds the tree complete
        /// and already set as Content. Tabs appear left to right in the order they are added.
        /// MainGrid gets a star row for the tabs and preview and an auto row for the right-aligned
        /// About, OK and Cancel buttons, which span both columns. OK and Cancel share Button_Click,
        /// so that handler must tell them apart by sender.
        /// </summary>
        private void InitializeComponent()
        {
            this.BeginInit();

            this.Closing += new CancelEventHandler(DesktopPrintPreference_Closing);
            this.Initialized += new EventHandler(Window_Initialized);
            this.Activated += new EventHandler(Window_Activated);
            this.Loaded += new RoutedEventHandler(Window_Loaded);

            TabControl settingsTabs = new TabControl();
            settingsTabs.SelectionChanged += new SelectionChangedEventHandler(TabControl_SelectionChanged);

            BuildPreviewPane();
            BuildShortCutsTab();
            BuildPaperTab();
            BuildLayoutTab();
            BuildAdvancedTab();
            BuildOtherTab();
            WireHelpAndToolTips();

            settingsTabs.Items.Add(ShortCutsTab);
            settingsTabs.Items.Add(PaperTab);
            settingsTabs.Items.Add(LayoutTab);
            settingsTabs.Items.Add(AdvancedTab);
            settingsTabs.Items.Add(OtherTab);

            MainGrid.ColumnDefinitions.Add(SettingsPane);
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            MainGrid.RowDefinitions.Add(new RowDefinition());
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetColumn(settingsTabs, 0);
            Grid.SetColumn(previewPane, 1);

            AboutButton.ToolTip = TT_PS_About;
            OkButton.Click += new RoutedEventHandler(Button_Click);
            CancelButton.Click += new RoutedEventHandler(Button_Click);

            StackPanel buttonPanel = new StackPanel();
            buttonPanel.Orientation = Orientation.Horizontal;
            buttonPanel.HorizontalAlignment = HorizontalAlignment.Right;
            AddChildren(buttonPanel, AboutButton, OkButton, CancelButton);
            Grid.SetRow(buttonPanel, 1);
            Grid.SetColumnSpan(buttonPanel, 2);

            Grid.SetColumnSpan(ValidationModalDialog, 2);
            Grid.SetRowSpan(ValidationModalDialog, 2);

            AddChildren(MainGrid, settingsTabs, previewPane, buttonPanel, ValidationModalDialog);

            this.Content = MainGrid;

            this.EndInit();
        }

        /// <summary>
        /// Builds the preview from the inside out: each layer is filled before it is added to its
        /// parent. It ends with pageGrid, descPane and txtManualDuplex in three rows of
        /// previewPane.
        /// </summary>
        private void BuildPreviewPane()
        {
            // Each booklet quadrant is a grid holding one rectangle. bookletGrid gets no rows or
            // columns here, so its quadrants, captions and two lines all start in one shared cell.
            gridBookletUp.Children.Add(wmBookletUp);
            gridBookletDown.Children.Add(wmBookletDown);
            gridBookletLeft.Children.Add(wmBookletLeft);
            gridBookletRight.Children.Add(wmBookletRight);
            AddChildren(bookletGrid,
                txtBookletUp, gridBookletUp,
                txtBookletDown, gridBookletDown,
                txtBookletLeft, gridBookletLeft,
                txtBookletRight, gridBookletRight,
                dashBookletHorizontal, dashBookletVertical);

            spiralVGrid.Children.Add(SpiralVContentGrid);
            spiralHGrid.Children.Add(SpiralHContentGrid);

            captionGrid.Children.Add(txtPreviewCaption);
            AddChildren(pictGrid, RedBar, GreenBar, BlueBar);
            AddChildren(contentGrid, captionGrid, pictGrid);
            // Later children of a Grid draw over earlier ones by default. Here wmRect and
            // boundingRect are drawn above the page content and envelopeGrid.
            AddChildren(paperGrid, contentGrid, envelopeGrid, wmRect, boundingRect);

            // All six layers share the single cell of clipGrid. When several are visible,
            // posterGrid is drawn on top and bookletGrid at the bottom.
            AddChildren(clipGrid, bookletGrid, NUpGrid, spiralVGrid, spiralHGrid, paperGrid, posterGrid);

            // The border is the only child of pageGrid and carries the preview tooltip, so
            // hovering over any visible layer shows TT_PreviewImage.
            boundingBorder.Child = clipGrid;
            boundingBorder.ToolTip = TT_PreviewImage;
            pageGrid.Children.Add(boundingBorder);
            // The chained assignment sets both width and height to 430 device-independent units, a
            // fixed square. If the star row of previewPane grows, the page area keeps that size.
            pageGrid.Width = pageGrid.Height = 430;

            // the summary lines that UpdateSummary writes
            AddChildren(descPane, descStr2, new TextBlock(), new TextBlock(), new TextBlock(), new TextBlock());

            // Row 0 takes the remaining height for the page. Rows 1 and 2 size themselves to the
            // summary text and the manual-duplex text placed in them below.
            previewPane.RowDefinitions.Add(new RowDefinition());
            previewPane.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            previewPane.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(pageGrid, 0);
            Grid.SetRow(descPane, 1);
            Grid.SetRow(txtManualDuplex, 2);
            AddChildren(previewPane, pageGrid, descPane, txtManualDuplex);
        }

        /// <summary>
        /// Builds the shortcuts tab as one vertical StackPanel, so the argument order below is the
        /// top-to-bottom order on screen.
        /// </summary>
        private void BuildShortCutsTab()
        {
            // Tooltip TextBlocks are assigned by reference. cboSCBookletLayout and cboSCRGBColor
            // get no tooltip in this method.
            lblPrintingShortcuts.ToolTip = TT_PS_Shortcut;
            btnSettingsSaveAs.ToolTip = TT_PS_SaveAs;
            btnSettingsDelete.ToolTip = TT_PS_Delete;
            btnSettingsReset.ToolTip = TT_PS_Reset;
            cboSCPageMediaSize.ToolTip = TT_PS_PaperSize;
            cboSCBorderless.ToolTip = TT_PS_Borderless;
            cboSCPageMediaType.ToolTip = TT_PS_Papertype;
            cboSCPrintOnBothSides.ToolTip = TT_PS_PrintonBothsides;
            cboSCDocumentNUp.ToolTip = TT_PS_PagesPerSheet;
            cboSCResolution.ToolTip = TT_PS_PrintQuality;
            cboSCColor.ToolTip = TT_PS_PrintInGrayscale;

            txtSCPaperDim.MouseDown += new MouseButtonEventHandler(txtSCPaperDim_MouseDown);
            // The booklet and RGB colour combos both route to the handler named after the
            // pages-per-sheet combo. It runs for a change in either one and has to check the
            // sender if it needs to know which combo changed.
            cboSCBookletLayout.SelectionChanged += new SelectionChangedEventHandler(cboSCDocumentNUp_SelectionChanged);
            cboSCRGBColor.SelectionChanged += new SelectionChangedEventHandler(cboSCDocumentNUp_SelectionChanged);

            // Places the Save As, Delete and Reset buttons side by side under the shortcut list.
            StackPanel shortcutButtons = new StackPanel();
            shortcutButtons.Orientation = Orientation.Horizontal;
            AddChildren(shortcutButtons, btnSettingsSaveAs, btnSettingsDelete, btnSettingsReset);

            StackPanel shortcutPanel = new StackPanel();
            AddChildren(shortcutPanel,
                lblPrintingShortcutsDesc, lblPrintingShortcuts, listPrintingShortcuts, shortcutButtons,
                lblSCMediaSize, txtSCPaperDim, cboSCPageMediaSize,
                lblSCBorderless, cboSCBorderless,
                lblSCPaperType, cboSCPageMediaType,
                lblSCPrintOnBothSides, cboSCPrintOnBothSides,
                lblSCPagesPerSheet, cboSCDocumentNUp,
                lblSCBookletLayout, cboSCBookletLayout,
                lblSCRGBColor, cboSCRGBColor,
                lblSCPrintQuality, cboSCResolution,
                lblSCColor, cboSCColor);

            ShortCutsGrid.Children.Add(shortcutPanel);
            ShortCutsTab.Content = ShortCutsGrid;
        }

        /// <summary>
        /// Fills five group boxes, each with its own StackPanel, and stacks the groups in one panel
        /// on the paper tab.
        /// </summary>
        private void BuildPaperTab()
        {
            cboPageMediaSize.ToolTip = TT_PQ_PaperSize;
            btnCustomSizes.ToolTip = TT_PQ_Custom;
            cboDocumentInputBin.ToolTip = TT_PQ_PaperSource;
            cboPageMediaType.ToolTip = TT_PQ_Papertype;
            rdoZoomNone.ToolTip = TT_PQ_PrintOnActualSize;
            rdoPrintDocumentOn.ToolTip = TT_PQ_PrintDocumentOn;
            chkScaleToFit.ToolTip = TT_PQ_ScaleToFit;
            rdoZoomPercentage.ToolTip = TT_PQ_PercentageOfActualSize;
            cboBorderless.ToolTip = TT_PQ_BorderlessPrinting;
            cboResolution.ToolTip = TT_PQ_PrintQuality;
            cboPrintInGrayscale.ToolTip = TT_PQ_PrintInGrayscale;

            txtPaperDim.MouseDown += new MouseButtonEventHandler(txtPaperDim_MouseDown);
            // rdoZoomNone and rdoPrintDocumentOn share one Checked handler, while
            // rdoZoomPercentage has its own. None of the three sets a GroupName and all sit in
            // zoomOptions, so WPF makes them mutually exclusive.
            rdoZoomNone.Checked += new RoutedEventHandler(rdoZoomNone_Checked);
            rdoPrintDocumentOn.Checked += new RoutedEventHandler(rdoZoomNone_Checked);
            rdoZoomPercentage.Checked += new RoutedEventHandler(rdoZoomPercentage_Checked);
            // ValueChanged fires on every change to Value, including values set from code, so this
            // handler also runs when the slider is moved programmatically.
            sliderZoom.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderZoom_ValueChanged);
            // Checked and Unchecked are separate events, so centering needs both handlers to
            // follow the box in both directions.
            chkCenter.Checked += new RoutedEventHandler(chkCenter_Checked);
            chkCenter.Unchecked += new RoutedEventHandler(chkCenter_Unchecked);

            StackPanel paperOptions = new StackPanel();
            AddChildren(paperOptions,
                lblMediaSize, txtPaperDim, cboPageMediaSize, btnCustomSizes,
                lblInputBin, cboDocumentInputBin,
                lblPaperType, cboPageMediaType);
            groupPaperOptions.Content = paperOptions;

            StackPanel zoomOptions = new StackPanel();
            AddChildren(zoomOptions,
                rdoZoomNone, rdoPrintDocumentOn, cboPrintDocumentOn, chkScaleToFit,
                rdoZoomPercentage, txtZoom, edZoom, sliderZoom, chkCenter);
            groupZoom.Content = zoomOptions;

            stBorderless.Children.Add(cboBorderless);
            groupBorderless.Content = stBorderless;

            StackPanel qualityOptions = new StackPanel();
            // stColorlok is added here with no children of its own.
            AddChildren(qualityOptions, cboResolution, stColorlok);
            groupPrintQuality.Content = qualityOptions;

            StackPanel colorOptions = new StackPanel();
            AddChildren(colorOptions, lblPrintInGrayscale, cboPrintInGrayscale);
            groupColorOptions.Content = colorOptions;

            // The order of the groups here is their vertical order on the tab.
            StackPanel paperPanel = new StackPanel();
            AddChildren(paperPanel, groupPaperOptions, groupZoom, groupBorderless, groupPrintQuality, groupColorOptions);

            PaperGrid.Children.Add(paperPanel);
            PaperTab.Content = PaperGrid;
        }

        /// <summary>
        /// Builds the layout tab from the document-options group and the orientation group, stacked
        /// in one panel.
        /// </summary>
        private void BuildLayoutTab()
        {
            chkPrintOnBothSides.ToolTip = TT_LT_PrintOnBothManually;
            chkFlipPagesUp.ToolTip = TT_LT_FlipOnShortEdge;
            cboBookletLayout.ToolTip = TT_LT_BookletLayout;
            cboDocumentNUp.ToolTip = TT_LT_PagesperSheet;
            chkNUpBorders.ToolTip = TT_LT_PageBorders;
            cboJobPresentationDirection.ToolTip = TT_LT_PagesperSheetLayout;
            // The tooltip is set on the whole group box. Its radio buttons have no tooltip of
            // their own, so hovering them shows this one too.
            groupOrientation.ToolTip = TT_LT_Orientation;

            // Page borders use separate Checked and Unchecked handlers. Portrait and landscape
            // need only Checked handlers, because checking one radio button unchecks the other.
            chkNUpBorders.Checked += new RoutedEventHandler(chkNUpBorders_Checked);
            chkNUpBorders.Unchecked += new RoutedEventHandler(chkNUpBorders_Unchecked);
            rdoPortrait.Checked += new RoutedEventHandler(rdoPortrait_Checked);
            rdoLandscape.Checked += new RoutedEventHandler(rdoLandscape_Checked);

            StackPanel documentOptions = new StackPanel();
            AddChildren(documentOptions,
                chkPrintOnBothSides, chkFlipPagesUp, cboPrintOnBothSides,
                lblBookletLayout, cboBookletLayout, cboNupBorders,
                lblPagesPerSheet, cboDocumentNUp, chkNUpBorders,
                txtNUpLayout, cbo2UpLayout, cboJobPresentationDirection);
            groupDocumentOptions.Content = documentOptions;

            StackPanel orientationOptions = new StackPanel();
            // Only rdoNoRotate and rdoRotate get a group name, and all four buttons share
            // orientationOptions. This gives two independent pairs: checking Rotate clears only
            // NoRotate and leaves Portrait or Landscape checked. Without the name, all four would
            // form one group.
            rdoNoRotate.GroupName = rdoRotate.GroupName = "Rotate";
            AddChildren(orientationOptions, rdoPortrait, rdoLandscape, rdoNoRotate, rdoRotate);
            // The header is a TextBlock field rather than a string, so it can appear in
            // helpElements and receive the help events.
            groupOrientation.Header = groupOrientationTextBlock;
            groupOrientation.Content = orientationOptions;

            StackPanel layoutPanel = new StackPanel();
            AddChildren(layoutPanel, groupDocumentOptions, groupOrientation);

            FinishingGrid.Children.Add(layoutPanel);
            LayoutTab.Content = FinishingGrid;
        }

        /// <summary>
        /// The advanced tab uses the group box directly as its content, with no grid around it.
        /// </summary>
        private void BuildAdvancedTab()
        {
            chkRLT.ToolTip = TT_AD_RealLifeTech;
            chkReverse.ToolTip = TT_AD_ReversePageOrder;
            chkMaxDPI.ToolTip = TT_AD_PrintInMaxDPI;
            cboPagestoprint.ToolTip = TT_AD_PagesToPrint;

            StackPanel advancedOptions = new StackPanel();
            AddChildren(advancedOptions,
                chkRLT, chkReverse, chkBlackText, chkMaxDPI,
                LblPagestoprint, cboPagestoprint,
                LblPreserveLayout, cboPreserveLayout,
                LblTintTesting, cboTintTesting,
                LblRasterCompression, cboRasterCompression,
                cboDummyNup, cboDummyptop, cboDummyMaxdpi, cboDummyResolution);
            groupAdvanced.Content = advancedOptions;

            AdvancedTab.Content = groupAdvanced;
        }

        private void BuildOtherTab()
        {
            // The poster group box holds a single combo as its whole content.
            groupPoster.Content = cboPagePoster;

            // front cover, back cover, blank inserts, printed inserts
            listSpecialPages.SelectionMode = SelectionMode.Multiple;
            // With hit testing off, mouse clicks never reach the list or its items. Selection
            // therefore changes only through code, even though several items may be selected at
            // once.
            listSpecialPages.IsHitTestVisible = false;
            // The four items are created empty. Any code that indexes Items relies on the order
            // named in the comment above.
            for (int i = 0; i < 4; i++)
                listSpecialPages.Items.Add(new ListBoxItem());

            StackPanel otherPanel = new StackPanel();
            AddChildren(otherPanel, groupPoster, listSpecialPages);
            OthersGrid.Children.Add(otherPanel);
            OtherTab.Content = OthersGrid;
        }

        /// <summary>
        /// Attaches the context-help handlers to one list of elements and the keyboard-focus
        /// tooltip handler to another.
        /// </summary>
        private void WireHelpAndToolTips()
        {
            // MouseRightButtonUp and KeyDown both bubble. Where a listed element sits inside
            // another listed one, such as rdoPortrait inside groupOrientation, one press reaches
            // the help handler twice unless the handler marks the event handled.
            UIElement[] helpElements = new UIElement[]
            {
                pageGrid,
                lblPrintingShortcuts, listPrintingShortcuts,
                btnSettingsSaveAs, btnSettingsDelete, btnSettingsReset,
                lblSCMediaSize, cboSCPageMediaSize,
                lblSCBorderless, cboSCBorderless,
                lblSCPaperType, cboSCPageMediaType,
                lblSCPrintOnBothSides, cboSCPrintOnBothSides,
                lblSCPagesPerSheet, cboSCDocumentNUp,
                lblSCBookletLayout, cboSCBookletLayout,
                lblSCRGBColor, cboSCRGBColor,
                lblSCPrintQuality, cboSCResolution,
                lblSCColor, cboSCColor,
                lblMediaSize, cboPageMediaSize, btnCustomSizes,
                lblInputBin, cboDocumentInputBin,
                lblPaperType, cboPageMediaType,
                rdoZoomNone, rdoPrintDocumentOn, cboPrintDocumentOn, chkScaleToFit,
                rdoZoomPercentage, edZoom, sliderZoom,
                cboBorderless, cboResolution,
                lblPrintInGrayscale, cboPrintInGrayscale,
                chkPrintOnBothSides, chkFlipPagesUp,
                lblBookletLayout, cboBookletLayout,
                lblPagesPerSheet, cboDocumentNUp, chkNUpBorders,
                txtNUpLayout, cboJobPresentationDirection,
                groupOrientation, groupOrientationTextBlock,
                rdoPortrait, rdoLandscape,
                chkRLT, chkReverse, chkMaxDPI, cboPagestoprint
            };

            foreach (UIElement element in helpElements)
            {
                element.MouseRightButtonUp += new MouseButtonEventHandler(HtmlHelp_MouseRightButtonUp);
                element.KeyDown += new KeyEventHandler(HtmlHelp_F1KeyDown);
            }

            // Only these controls get the focus-tooltip handler. Others, such as rdoZoomNone, keep
            // their ToolTip but get no focus handler. AboutButton is included even though its
            // tooltip is assigned in InitializeComponent.
            UIElement[] toolTipElements = new UIElement[]
            {
                btnSettingsSaveAs, btnSettingsDelete, btnSettingsReset,
                cboSCPageMediaSize, cboSCBorderless, cboSCPageMediaType,
                cboSCPrintOnBothSides, cboSCDocumentNUp, cboSCResolution, cboSCColor,
                cboPageMediaSize, btnCustomSizes, cboDocumentInputBin, cboPageMediaType,
                cboBorderless, cboResolution, cboPrintInGrayscale,
                chkPrintOnBothSides, chkFlipPagesUp, cboBookletLayout, cboDocumentNUp,
                chkNUpBorders, cboJobPresentationDirection, groupOrientation,
                chkRLT, chkReverse, chkMaxDPI, cboPagestoprint,
                AboutButton
            };

            foreach (UIElement element in toolTipElements)
            {
                // IsKeyboardFocusedChanged fires both when focus is gained and when it is lost.
                // showToolTip receives each change and can read the new state from the event args.
                element.IsKeyboardFocusedChanged += new DependencyPropertyChangedEventHandler(showToolTip);
            }
        }

        /// <summary>
        /// Appends the children in argument order, which sets stacking order in a StackPanel and
        /// drawing order in a Grid. A call with no children adds nothing. Children.Add throws if an
        /// element already has a logical parent, so each field may be passed to only one panel.
        /// </summary>
        private static void AddChildren(Panel panel, params UIElement[] children)
        {
            foreach (UIElement child in children)
            {
                panel.Children.Add(child);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raising this with a property name tells WPF bindings on this window to reread that
        /// property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
