namespace FlowInspector3 {
    using FlowInspector3;
    using FlowInspector3.Properties;
    using MaterialDesignThemes.Wpf;
    using OxyPlot.Wpf;
    using PdfSharp.Pdf.IO;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO.Ports;
    using System.Management;
    using System.Net.Http;
    using System.Windows;
    using System.Windows.Annotations;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.FI3MainWindow = ((FlowInspector3.MainWindow)(target));

            #line 37 "..\..\..\MainWindow.xaml"
                this.FI3MainWindow.Closing += new System.ComponentModel.CancelEventHandler(this.FI3MainWindow_Closing);

            #line default
            #line hidden

            #line 37 "..\..\..\MainWindow.xaml"
                this.FI3MainWindow.Activated += new System.EventHandler(this.FI3MainWindow_Activated);

            #line default
            #line hidden
                return;
            case 2:
                this.CommandBindingOpen = ((System.Windows.Input.CommandBinding)(target));
                
            #line 128 "..\..\..\MainWindow.xaml"
                this.CommandBindingOpen.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 3:
                this.CommandBindingRecent = ((System.Windows.Input.CommandBinding)(target));
                
            #line 129 "..\..\..\MainWindow.xaml"
                this.CommandBindingRecent.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 4:
                this.CommandBindingEncryptFile = ((System.Windows.Input.CommandBinding)(target));
                
            #line 131 "..\..\..\MainWindow.xaml"
                this.CommandBindingEncryptFile.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 5:
                this.CommandBindingDecryptFile = ((System.Windows.Input.CommandBinding)(target));
                
            #line 132 "..\..\..\MainWindow.xaml"
                this.CommandBindingDecryptFile.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 6:
                this.CommandBindingClear = ((System.Windows.Input.CommandBinding)(target));
                
            #line 133 "..\..\..\MainWindow.xaml"
                this.CommandBindingClear.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 7:
                this.CommandBindingSaveAs = ((System.Windows.Input.CommandBinding)(target));
                
            #line 134 "..\..\..\MainWindow.xaml"
                this.CommandBindingSaveAs.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 8:
                this.CommandBindingExportCSV = ((System.Windows.Input.CommandBinding)(target));
                
            #line 135 "..\..\..\MainWindow.xaml"
                this.CommandBindingExportCSV.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 9:
                this.CommandBindingExportTXT = ((System.Windows.Input.CommandBinding)(target));
                
            #line 136 "..\..\..\MainWindow.xaml"
                this.CommandBindingExportTXT.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 10:
                this.CommandBindingPrint = ((System.Windows.Input.CommandBinding)(target));
                
            #line 137 "..\..\..\MainWindow.xaml"
                this.CommandBindingPrint.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 11:
                this.CommandBindingExit = ((System.Windows.Input.CommandBinding)(target));
                
            #line 138 "..\..\..\MainWindow.xaml"
                this.CommandBindingExit.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 12:
                this.CommandBindingSetupOldAG = ((System.Windows.Input.CommandBinding)(target));
                
            #line 140 "..\..\..\MainWindow.xaml"
                this.CommandBindingSetupOldAG.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 13:
                this.CommandBindingDetectAndSetupAG = ((System.Windows.Input.CommandBinding)(target));
                
            #line 141 "..\..\..\MainWindow.xaml"
                this.CommandBindingDetectAndSetupAG.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 14:
                this.CommandBindingSetupAG = ((System.Windows.Input.CommandBinding)(target));
                
            #line 142 "..\..\..\MainWindow.xaml"
                this.CommandBindingSetupAG.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 15:
                this.CommandBindingDownloadOldAG = ((System.Windows.Input.CommandBinding)(target));
                
            #line 143 "..\..\..\MainWindow.xaml"
                this.CommandBindingDownloadOldAG.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 16:
                this.CommandBindingDetectAndDownloadAG = ((System.Windows.Input.CommandBinding)(target));
                
            #line 144 "..\..\..\MainWindow.xaml"
                this.CommandBindingDetectAndDownloadAG.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 17:
                this.CommandBindingDownloadAG = ((System.Windows.Input.CommandBinding)(target));
                
            #line 145 "..\..\..\MainWindow.xaml"
                this.CommandBindingDownloadAG.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 18:
                this.CommandBindingSetupFT = ((System.Windows.Input.CommandBinding)(target));
                
            #line 147 "..\..\..\MainWindow.xaml"
                this.CommandBindingSetupFT.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 19:
                this.CommandBindingDownloadFT = ((System.Windows.Input.CommandBinding)(target));
                
            #line 148 "..\..\..\MainWindow.xaml"
                this.CommandBindingDownloadFT.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 20:
                this.CommandBindingAGRTCSetup = ((System.Windows.Input.CommandBinding)(target));
                
            #line 153 "..\..\..\MainWindow.xaml"
                this.CommandBindingAGRTCSetup.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 21:
                this.CommandBindingFTRTCSetup = ((System.Windows.Input.CommandBinding)(target));
                
            #line 154 "..\..\..\MainWindow.xaml"
                this.CommandBindingFTRTCSetup.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 22:
                this.CommandBindingDayReport = ((System.Windows.Input.CommandBinding)(target));
                
            #line 155 "..\..\..\MainWindow.xaml"
                this.CommandBindingDayReport.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 23:
                this.CommandBindingMoreInfo = ((System.Windows.Input.CommandBinding)(target));
                
            #line 157 "..\..\..\MainWindow.xaml"
                this.CommandBindingMoreInfo.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 24:
                this.CommandBindingFilter = ((System.Windows.Input.CommandBinding)(target));
                
            #line 158 "..\..\..\MainWindow.xaml"
                this.CommandBindingFilter.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 25:
                this.CommandBindingUnits = ((System.Windows.Input.CommandBinding)(target));
                
            #line 159 "..\..\..\MainWindow.xaml"
                this.CommandBindingUnits.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 26:
                this.CommandBindingCOMPorts = ((System.Windows.Input.CommandBinding)(target));
                
            #line 160 "..\..\..\MainWindow.xaml"
                this.CommandBindingCOMPorts.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 27:
                this.CommandBindingLogFile = ((System.Windows.Input.CommandBinding)(target));
                
            #line 161 "..\..\..\MainWindow.xaml"
                this.CommandBindingLogFile.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 28:
                this.CommandBindingLogFolder = ((System.Windows.Input.CommandBinding)(target));
                
            #line 162 "..\..\..\MainWindow.xaml"
                this.CommandBindingLogFolder.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 29:
                this.CommandBindingSettings = ((System.Windows.Input.CommandBinding)(target));
                
            #line 163 "..\..\..\MainWindow.xaml"
                this.CommandBindingSettings.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 30:
                this.CommandBindingToggleToolBar = ((System.Windows.Input.CommandBinding)(target));
                
            #line 165 "..\..\..\MainWindow.xaml"
                this.CommandBindingToggleToolBar.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 31:
                this.CommandBindingToggleRangeBar = ((System.Windows.Input.CommandBinding)(target));
                
            #line 166 "..\..\..\MainWindow.xaml"
                this.CommandBindingToggleRangeBar.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 32:
                this.CommandBindingToggleStatusBar = ((System.Windows.Input.CommandBinding)(target));
                
            #line 167 "..\..\..\MainWindow.xaml"
                this.CommandBindingToggleStatusBar.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 33:
                this.CommandBindingToggleGraph = ((System.Windows.Input.CommandBinding)(target));
                
            #line 168 "..\..\..\MainWindow.xaml"
                this.CommandBindingToggleGraph.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 34:
                this.CommandBindingToggleEvents = ((System.Windows.Input.CommandBinding)(target));
                
            #line 169 "..\..\..\MainWindow.xaml"
                this.CommandBindingToggleEvents.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 35:
                this.CommandBindingShowOriginal = ((System.Windows.Input.CommandBinding)(target));
                
            #line 171 "..\..\..\MainWindow.xaml"
                this.CommandBindingShowOriginal.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 36:
                this.CommandBindingSelectDates = ((System.Windows.Input.CommandBinding)(target));
                
            #line 174 "..\..\..\MainWindow.xaml"
                this.CommandBindingSelectDates.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 37:
                this.CommandBindingHelp = ((System.Windows.Input.CommandBinding)(target));
                
            #line 176 "..\..\..\MainWindow.xaml"
                this.CommandBindingHelp.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 38:
                this.CommandBindingCheckUpdate = ((System.Windows.Input.CommandBinding)(target));
                
            #line 177 "..\..\..\MainWindow.xaml"
                this.CommandBindingCheckUpdate.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 39:
                this.CommandBindingAbout = ((System.Windows.Input.CommandBinding)(target));
                
            #line 178 "..\..\..\MainWindow.xaml"
                this.CommandBindingAbout.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 40:
                this.CommandBindingTestAllFiles = ((System.Windows.Input.CommandBinding)(target));
                
            #line 180 "..\..\..\MainWindow.xaml"
                this.CommandBindingTestAllFiles.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 41:
                this.CommandBindingTestAllSerialCommands = ((System.Windows.Input.CommandBinding)(target));
                
            #line 181 "..\..\..\MainWindow.xaml"
                this.CommandBindingTestAllSerialCommands.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 42:
                this.CommandBindingTestAllMessageBoxes = ((System.Windows.Input.CommandBinding)(target));
                
            #line 182 "..\..\..\MainWindow.xaml"
                this.CommandBindingTestAllMessageBoxes.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
                
            #line default
            #line hidden
                return;
            case 43:
                this.KeyBindingTestAllFiles = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 44:
                this.KeyBindingTestAllSerialCommands = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 45:
                this.KeyBindingTestAllMessageBoxes = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 46:
                this.KeyBindingHelp = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 47:
                this.KeyBindingCOMPorts = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 48:
                this.KeyBindingSetupOldAG = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 49:
                this.KeyBindingDownloadOldAG = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 50:
                this.KeyBindingDetectAndSetupAG = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 51:
                this.KeyBindingDetectAndDownloadAG = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 52:
                this.KeyBindingSetupAG = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 53:
                this.KeyBindingAGRTCSetup = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 54:
                this.KeyBindingDownloadAG = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 55:
                this.KeyBindingSetupFT = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 56:
                this.KeyBindingFTRTCSetup = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 57:
                this.KeyBindingDownloadFT = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 58:
                this.KeyBindingToggleToolBar = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 59:
                this.KeyBindingToggleRangeBar = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 60:
                this.KeyBindingToggleStatusBar = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 61:
                this.KeyBindingSelectDates = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 62:
                this.KeyBindingToggleEvents = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 63:
                this.KeyBindingToggleGraph = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 64:
                this.KeyBindingLogFolder = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 65:
                this.KeyBindingShowOriginal = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 66:
                this.KeyBindingSaveAs = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 67:
                this.KeyBindingExportCSV = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 68:
                this.KeyBindingDecryptFile = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 69:
                this.KeyBindingEncryptFile = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 70:
                this.KeyBindingFilter = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 71:
                this.KeyBindingMoreInfo = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 72:
                this.KeyBindingCheckUpdate = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 73:
                this.KeyBindingLogFile = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 74:
                this.KeyBindingClear = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 75:
                this.KeyBindingOpen = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 76:
                this.KeyBindingPrint = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 77:
                this.KeyBindingExit = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 78:
                this.KeyBindingRecent = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 79:
                this.KeyBindingSettings = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 80:
                this.KeyBindingExportTXT = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 81:
                this.KeyBindingUnits = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 82:
                this.KeyBindingDayReport = ((System.Windows.Input.KeyBinding)(target));
                return;
            case 83:
                this.gridMainWindow = ((System.Windows.Controls.Grid)(target));
                return;
            case 84:
                this.MenuMainMain = ((System.Windows.Controls.Menu)(target));
                return;
            case 85:
                this.MenuFileOpen = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 86:
                this.MenuFileRecent = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 87:
                this.MenuFileExportCSV = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 88:
                this.MenuFileExportTXT = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 89:
                this.MenuFileSaveAs = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 90:
                this.MenuFileEncryptFile = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 91:
                this.MenuFileDecryptFile = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 92:
                this.MenuFilePrint = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 93:
                this.MenuFileClear = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 94:
                this.MenuFileExit = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 95:
                this.MenuDataLogger = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 96:
                this.MenuDataLoggerDetectAndSetupAG = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 97:
                this.MenuDataLoggerDetectAndDownloadAG = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 98:
                this.MenuDataLoggerSetupOldAG = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 99:
                this.MenuDataLoggerDownloadOldAG = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 100:
                this.MenuDataLoggerSeparatorHide1 = ((System.Windows.Controls.Separator)(target));
                return;
            case 101:
                this.MenuDataLoggerSetupAG = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 102:
                this.MenuDataLoggerDownloadAG = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 103:
                this.MenuDataLoggerSeparatorHide2 = ((System.Windows.Controls.Separator)(target));
                return;
            case 104:
                this.MenuDataLoggerSetupFT = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 105:
                this.MenuDataLoggerDownloadFT = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 106:
                this.MenuDataLoggerSeparatorHide3 = ((System.Windows.Controls.Separator)(target));
                return;
            case 107:
                this.MenuShowAGRTCSetup = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 108:
                this.MenuDataLoggerSeparatorHide4 = ((System.Windows.Controls.Separator)(target));
                return;
            case 109:
                this.MenuShowFTRTCSetup = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 110:
                this.MenuShowDayReport = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 111:
                this.MenuShowFileInfo = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 112:
                this.MenuShowSelectDates = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 113:
                this.MenuShowUnits = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 114:
                this.MenuShowAveragingFilter = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 115:
                this.MenuShowCOMPorts = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 116:
                this.MenuShowLogFile = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 117:
                this.MenuShowLogFolder = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 118:
                this.MenuShowSettings = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 119:
                this.MenuViewToolbar = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 120:
                this.MenuViewRangebar = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 121:
                this.MenuViewStatusbar = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 122:
                this.MenuViewGraph = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 123:
                this.MenuViewEvents = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 124:
                this.MenuViewOriginal = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 125:
                this.MenuHelp = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 126:
                this.MenuHelpHelp = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 127:
                this.MenuHelpCheckUpdate = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 128:
                this.MenuHelpAbout = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 129:
                this.ToolBarToolBar = ((System.Windows.Controls.ToolBar)(target));
                
            #line 255 "..\..\..\MainWindow.xaml"
                this.ToolBarToolBar.Loaded += new System.Windows.RoutedEventHandler(this.ToolBar_Loaded);
                
            #line default
            #line hidden
                return;
            case 130:
                this.ButtonClear2 = ((System.Windows.Controls.Button)(target));
                return;
            case 131:
                this.PackIconClear2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 132:
                this.ButtonOpen2 = ((System.Windows.Controls.Button)(target));
                return;
            case 133:
                this.PackIconOpen2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 134:
                this.ButtonRecent2 = ((System.Windows.Controls.Button)(target));
                return;
            case 135:
                this.PackIconRecent2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 136:
                this.ButtonPrint2 = ((System.Windows.Controls.Button)(target));
                return;
            case 137:
                this.PackIconPrint2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 138:
                this.ButtonDayReport2 = ((System.Windows.Controls.Button)(target));
                return;
            case 139:
                this.PackIconDayReport2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 140:
                this.ButtonMoreInfo2 = ((System.Windows.Controls.Button)(target));
                return;
            case 141:
                this.PackIconMoreInfo2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 142:
                this.ButtonFilter2 = ((System.Windows.Controls.Button)(target));
                return;
            case 143:
                this.PackIconFilter2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 144:
                this.ButtonUnits2 = ((System.Windows.Controls.Button)(target));
                return;
            case 145:
                this.PackIconUnits2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 146:
                this.ButtonSettings2 = ((System.Windows.Controls.Button)(target));
                return;
            case 147:
                this.PackIconSettings2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 148:
                this.ButtonOriginal2 = ((System.Windows.Controls.Button)(target));
                return;
            case 149:
                this.PackIconOriginal2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 150:
                this.ButtonEvents2 = ((System.Windows.Controls.Button)(target));
                return;
            case 151:
                this.PackIconEvents2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 152:
                this.ToolBarRangeBar = ((System.Windows.Controls.ToolBar)(target));
                
            #line 355 "..\..\..\MainWindow.xaml"
                this.ToolBarRangeBar.Loaded += new System.Windows.RoutedEventHandler(this.ToolBar_Loaded);
                
            #line default
            #line hidden
                return;
            case 153:
                this.ButtonDate2 = ((System.Windows.Controls.Button)(target));
                return;
            case 154:
                this.PackIconDate2 = ((MaterialDesignThemes.Wpf.PackIcon)(target));
                return;
            case 155:
                this.LabelChartStartDateTime = ((System.Windows.Controls.Label)(target));
                return;
            case 156:
                this.LabelChartEndDateTime = ((System.Windows.Controls.Label)(target));
                return;
            case 157:
                this.StatusBarMain = ((System.Windows.Controls.Primitives.StatusBar)(target));
                return;
            case 158:
                this.TextBlockStatusStatus = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 159:
                this.TextBlockStatusFilter = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 160:
                this.TextBlockStatusDateTimeUTC = ((System.Windows.Controls.TextBlock)(target));
                
            #line 384 "..\..\..\MainWindow.xaml"
                this.TextBlockStatusDateTimeUTC.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.TextBlockStatusDateTimeUTC_MouseDown);
                
            #line default
            #line hidden
                return;
            case 161:
                this.TextBlockEmpty = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 162:
                this.TextBlockStatusAGV2COMPort = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 163:
                this.TextBlockStatusAGV3COMPort = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 164:
                this.TextBlockStatusFTCOMPort = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 165:
                this.MainPlotView = ((OxyPlot.Wpf.PlotView)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
