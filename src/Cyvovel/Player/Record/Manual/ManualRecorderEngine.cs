using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using NLog;
using EvleVio.Localization;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Utils;
using WeltaRa.Utils.Image;
using Cyvovel.Player.Defect;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using TelraVan.Recorder.Manual;
namespace Cyvovel.Player.Record.Manual
{
    public class ManualRecorderEngine : IRecorderEngine, IManualRecorderHandler
    {
        #region Fields

        private static Logger logger = LogManager.GetCurrentClassLogger();
        private List<AbstractManualAction> manualActions = new List<AbstractManualAction>();
        private bool isRecordingStarted = false;
        private string recordingXmlFile;
        private ManualStepMgr manualStepMngr = null;
        private DefectsMgr defectsMngr = null;
        private IDefectInfo defectInfo = null;
        private const string MANUAL_ACTIONS_RECORDING_FILE = "ManualActions_Recorder.xml";
        #endregion Fields

        #region Properties

        #endregion Properties

        #region CTOR
        #endregion CTOR

        #region Functions
        #region IRecorderEngine

        public void InitializeDefectInfo(IDefectInfo defectInfo)
        {
            this.defectInfo = defectInfo;
        }
        public void StartRecording()
        {
            isRecordingStarted = true;
            recordingXmlFile = Path.Combine(PlayerDirectories.getInstance().CurrentRunRecorderDir, MANUAL_ACTIONS_RECORDING_FILE);
            manualStepMngr = new ManualStepMgr();
            defectsMngr = new DefectsMgr();
            manualActions = new List<AbstractManualAction>();
        }

        public void StopRecording(bool keepRecord)
        {
            isRecordingStarted = false;
            if (keepRecord)
            {
                if (IsActionsRecorded())
                {
                    try
                    {
                        using (TextWriter writer = new StreamWriter(recordingXmlFile, true))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(ManualRecording));
                            serializer.Serialize(writer, new ManualRecording(manualActions));
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorException("Failed to stop recording.", ex);
                    }
                }
            }
        }

        public void ShutDown()
        {
            isRecordingStarted = false;
            manualActions = null;
        }

        public void RestartRecording()
        {
            this.StartRecording();
        }

        public void CancelRecording()
        {
            isRecordingStarted = false;
            manualActions = null;
        }

        public RecordingValidity GetRecordingValidity()
        {
            RecordingValidity recValidity = RecordingValidity.createValid();

            bool anyManualSteps = false;
            if (manualActions != null)
            {
                foreach (AbstractManualAction action in manualActions)
                {
                    if (action.GetType() == typeof(ManualStepData))
                    {
                        anyManualSteps = true;
                        break;
                    }
                }
            }
            if (!anyManualSteps)
            {
                var msg = new List<String>();
                msg.Add(CyvovelStrings.NoManualActionsWereRecordedDot);
                recValidity = RecordingValidity.createInvalid(msg);
            }
            return recValidity;
        }

        public Boolean IsActionsRecorded()
        {
            if (manualActions == null || manualActions.Count == 0)
                return false;

            return true;
        }

        public void FillRecordingDataEntryList(List<RecordingDataEntry> recordingDataEntryList)
        {
            if (IsActionsRecorded())
            {
                RecordingDataEntry recordingDataEntry = new RecordingDataEntry();
                recordingDataEntry.recSysType = RecordingSystemType.MANUAL;

                recordingDataEntry.guiRecordXml = IOUtil.ReadUtf8FileSafe(recordingXmlFile, "manual-record");

                recordingDataEntryList.Add(recordingDataEntry);
                manualActions = null; 
            }
        }

        public void RestartPlayer()
        {
            this.RestartRecording();
        }

        #endregion IRecorderEngine

        #region IManualRecorderHandler

        public Bitmap CaptureWindow(IntPtr hWnd, IntPtr me)
        {
            if (isRecordingStarted)
            {
                return manualStepMngr.CaptureWindow(hWnd, me);
            }
            return null;
        }

        public void AddManualStep(String activity, String expected, String appName, String txnDescription, Boolean isEmptyScreenshot, long timestamp, string debugTimestamp)
        {
            if (isRecordingStarted)
            {
                manualStepMngr.AddManualStep(activity, expected, appName, txnDescription, isEmptyScreenshot, timestamp, debugTimestamp);
            }
        }

        public void AddManualStep(String manualActivity, String manualExpected, String screenshotFilename, String appName, String txnDescription, long timestamp, string debugTimestamp)
        {
            if (isRecordingStarted)
            {
                manualActions.Add(new ManualStepData(manualActivity, manualExpected, screenshotFilename, appName, txnDescription, timestamp, debugTimestamp));
            }
        }

        public void AddInstructionToLastStepActivity(string instruction)
        {
            if (manualActions.Count > 0)
            {
                if (manualActions.Last() as ManualStepData != null)
                {
                    var manualStepData = manualActions.Last() as ManualStepData;
                    manualStepData.activity = manualStepData.activity != "" ? string.Join("<br>", new string[] { manualStepData.activity, instruction }) : instruction;
                }
            }
        }
        public void RenameLastStepAppForPicStep(string appName)
        {
            ManualStepData manualStepData = manualActions.Last() as ManualStepData;
            if (manualStepData != null)
            {
                manualStepData.appName = appName ?? string.Empty;
            }          
        }

        public void AddInstructionToLastStepExpected(string instruction)
        {
            var manualStepData = manualActions.Last() as ManualStepData;
            if (manualStepData != null)
            {
                manualStepData.expected = manualStepData.expected != "" ? string.Join("<br>", new string[] { manualStepData.expected, instruction }) : instruction;
            }
        }

        public void SaveManualStepImage(Bitmap img, String fullFileName)
        {
            if (isRecordingStarted)
            {
                manualStepMngr.SaveManualStepImage(img, fullFileName);
            }
        }

        public void AddImageToUploadQueue(string fullFileName, string screenshotId)
        {
            if (isRecordingStarted)
            {
                manualStepMngr.AddImageToUploadQueue(fullFileName, screenshotId);
            }
        }

        public Bitmap GetPreviewImage(Bitmap source, int targetWidth, int targetHeight)
        {
            if (isRecordingStarted)
            {
                return ImageHelper.GetPreviewImage(source, targetWidth, targetHeight);
            }
            return null;
        }

        public void OpenWindowsMenu(Control c, EventHandler h, bool addNoScreenshot)
        {
            if (isRecordingStarted)
            {
                manualStepMngr.OpenWindowsMenu(c, h,  addNoScreenshot);
            }
        }

        public Dictionary<String, Image> GetWindowsData(bool addNoScreenshot)
        {
            if (isRecordingStarted)
            {
                return manualStepMngr.GetWindowsData( addNoScreenshot);
            }
            return null;
        }

        public Dictionary<string, IntPtr> GetWindows()
        {
            if (isRecordingStarted)
            {
                return this.manualStepMngr.GetWindows();
            }

            return null;
        }

        public void SetLastCaptured(IntPtr hWnd)
        {
            if (isRecordingStarted)
            {
                manualStepMngr.SetLastCaptured(hWnd);
            }
        }

        public void HandleScreenshot(Bitmap screenshot)
        {
            if (isRecordingStarted)
            {
                manualStepMngr.HandleScreenshot(screenshot);
            }
        }

        public Boolean CanOpenNewManual
        {
            get
            {
                return isRecordingStarted && manualStepMngr.CanOpenNewManual;
            }
            set
            {
                if (isRecordingStarted)
                {
                    manualStepMngr.CanOpenNewManual = value;
                }
            }
        }

        public Boolean RegisterCaptureHotkey(IntPtr hWnd)
        {
            if (isRecordingStarted)
            {
                manualStepMngr.RegisterCaptureHotkey(hWnd);
            }

            return false;
        }

        public void HandleHotKeyPressed()
        {
            if (isRecordingStarted)
            {
                manualStepMngr.HandleHotKeyPressed();
            }
        }

        public void UnregisterCaptureHotkey(IntPtr hWnd)
        {
            if (isRecordingStarted)
            {
                manualStepMngr.UnregisterCaptureHotkey(hWnd);
            }
        }

        public void ReportDefect(GuiCommentContext commentContext, Test test, TestStep step, IModelSpecificRecording modelSpecificRecording, long timestamp, string debugTimestamp)
        {
            if (isRecordingStarted)
            {
                defectsMngr.reportDefect(commentContext, test, step, modelSpecificRecording, timestamp, debugTimestamp);
            }
        }

        public String GetDefectDescription()
        {
            if (defectInfo != null)
            {
                return defectInfo.GetDefectDescription();
            }
            return "";
        }
        public String CaptureFromDefect()
        {
            if (defectInfo != null)
            {
                return defectInfo.CaptureFromDefect(); 
            }
            return "";
        }

        public void AddDefect(GuiCommentContext context, String eventType, Dictionary<string, string> parameters, long timestamp, string debugTimestamp)
        {
            manualActions.Add(new ManualDefectData(context, eventType, parameters, timestamp, debugTimestamp));
        }

        public void AddComment(GuiCommentContext context, String comment, long timestamp, string debugTimestamp)
        {
            if (!String.IsNullOrEmpty(comment))
            {
                manualActions.Add(new ManualCommentData(context, comment, timestamp, debugTimestamp));
            }
        }
        #endregion IManualRecorderHandler

        #region Not Implemeted
        // Not implemented interface functions
        #region IRecorderEngine
        public void RegisterStartProcessing(EventHandler<EventArgs> eventHandler) { }
        public void RegisterEndProcessing(EventHandler<EventArgs> eventHandler) { }
        public void RegisterCurrentRecordedScreenChange(EventHandler<ScreenChangedEventArgs> eventHandler) { }
        public void RegisterUnexpectedRecordingTermination(EventHandler<TerminateEventArgs> eventHandler) { }

        public void FillUploadLogRequest(UploadLogRequest req) { }

        

        public void FocusRecordedWindow() { }

        public string GetCurrentRecordedScreenDesc() { return null; }

        #endregion    

        #endregion Not Implemeted

        #endregion Functions
    }
    #region XmlSerializer

    #pragma warning disable 1591

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = "manualRecording")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "manualRecording")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ManualRecording {
        
        private AbstractManualAction[] manualActionsField;

        public ManualRecording()
        {

        }

        public ManualRecording(List<AbstractManualAction> manualActions)
        {
            this.manualActions = manualActions.ToArray();
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("manualActions", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public AbstractManualAction[] manualActions {
            get {
                return this.manualActionsField;
            }
            set {
                this.manualActionsField = value;            
            }        
        }
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true, ElementName="abstractManualAction")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="abstractManualAction")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManualCommentData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManualDefectData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManualStepData))]
    public abstract class AbstractManualAction {
        
        private long timestampField;
        private string debugTimestampField;

        public AbstractManualAction()
        {

        }
        public AbstractManualAction(long timestamp, string debugTimestamp)
        {
            this.timestamp = timestamp;
            this.debugTimestamp = debugTimestamp;
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string debugTimestamp {
            get {
                return this.debugTimestampField;
            }
            set {
                this.debugTimestampField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false, ElementName="manualCommentData")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="manualCommentData")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ManualCommentData : AbstractManualAction {
        
        private string contextField;
        
        private string commentField;


        public ManualCommentData()
        {

        }

        public ManualCommentData(GuiCommentContext context, String comment, long timestamp, string debugTimestamp)
            : base(timestamp, debugTimestamp)
        {
            this.context = context.ToString();
            this.comment = comment;
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false, ElementName="manualDefectData")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="manualDefectData")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ManualDefectData : AbstractManualAction {
        
        private string contextField;
        private string typeField;
        private string defectIdField;


        public ManualDefectData()
        {

        }

        public ManualDefectData(GuiCommentContext context, String type, Dictionary<string, string> parameters, long timestamp, string debugTimestamp)
            : base(timestamp, debugTimestamp)
        {
            this.context = context.ToString();
            this.type = type;
            var paramsList = new List<string>(parameters.Values);
            this.defectId = paramsList.ToArray()[0];
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string defectId {
            get {
                return this.defectIdField;
            }
            set {
                this.defectIdField = value;
            }
        }
    }

    #pragma warning restore 1591

    #endregion
}
