/*
 * Holds everything recorded for one test step, plus its playback state. Input and output
 * components are kept in separate collections: plain fields, grid views and text edits. AllInputs
 * and AllOutputs flatten these into cached component lists, built on first read and rebuilt by
 * filterFields after it drops filtered fields. initStats counts the flattened inputs, so calling
 * it after filterFields makes the count reflect those removals. clearPlaybackData returns the step
 * to its unplayed state, and isAutoPlayable and IsWebStep classify the step by its recording type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeltaRa.Data.Enums;
using WeltaRa.Statistics;
using NLog;
using System.Drawing.Imaging;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// One recorded step: its screens, input and output fields, grids, text edits, trees and web
    /// actions, together with its playback results.
    /// </summary>
    public class TestStep
    {
        /// <summary>
        /// Used only by filterFields, to warn how many fields it removed.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static and not readonly, so any code can reassign this shared label.
        /// </summary>
        public static String DEFAULT_TRANSACTION = "No Transaction";

        /// <summary>
        /// Owning test; dereferenced only in clearPlaybackData, and only for correlation messages.
        /// </summary>
        private Test test;
        private TestTransaction transaction;
        private string activity;
        /// <summary>
        /// Recorded text that clearPlaybackData copies back into activity, discarding any edits
        /// made to the Activity property.
        /// </summary>
        private String originalActivity;
        private string activityComments;
        private string expectedResult;
        /// <summary>
        /// Counterpart of originalActivity for the expected result, restored by clearPlaybackData.
        /// </summary>
        private String originalExpectedResult;
        private string expectedResultComments;
        /// <summary>
        /// Both screen data objects start non-null, so a freshly built step can be read without
        /// null checks until a setter assigns null.
        /// </summary>
        private TestStepScreenData activityScreen = new TestStepScreenData();
        private TestStepScreenData expectedScreen = new TestStepScreenData();
        private List<TestStepField> inputs = new List<TestStepField>();
        private List<TestStepCompositeField> compositeInputs = new List<TestStepCompositeField>();
        private List<TestStepField> outputs = new List<TestStepField>();
        private List<TestStepCompositeField> compositeOutputs = new List<TestStepCompositeField>();
        private List<TestStepTable> tables = new List<TestStepTable>();
        /// <summary>
        /// Cached flattened views: null until AllInputs/AllOutputs is first read or filterFields
        /// runs, then replaced wholesale on each rebuild.
        /// </summary>
        private List<TestComponent> allInputs;
        private List<TestComponent> allOutputs;
        /// <summary>
        /// Keyed by component id. findInputGridView looks grids up here, and InputGridViews exposes
        /// the values.
        /// </summary>
        private Dictionary<String, TestGridView> inputGridViewsMap = new Dictionary<String, TestGridView>();
        private List<TestTextEdit> inputTextEdits = new List<TestTextEdit>();
        private List<TestTextEdit> outputTextEdits = new List<TestTextEdit>();
        private List<PlaybackWebAction> playbackWebActions = new List<PlaybackWebAction>();
        private List<TestGridView> outputGridViews = new List<TestGridView>();
        private TestStepField fieldWithCursor;
        private TestStepAbstractOperation operation;
        private TestMessage msg;
        private List<TestTree> inputTrees = new List<TestTree>(); 
        private Dictionary<string, TestTree> inputTreesMap = new Dictionary<string, TestTree>();
        /// <summary>
        /// Zero-based position; filterFields adds one when logging, so index 0 is reported as step
        /// 1.
        /// </summary>
        private int index;
        private bool isActivityEdited;
        private bool isExpectedEdited;
        private bool isAddedByUser;
        private bool isBadFormat;
        private List<TestListProcessingRow> listProcessingRows = new List<TestListProcessingRow>();
        /// <summary>
        /// Starts as an instance rather than null, keeping the RunResult setter's non-null rule
        /// true from construction.
        /// </summary>
        private StepRunnerResult runResult = new StepRunnerResult();
        private string failureComment;
        /// <summary>
        /// Starting value, and the value clearPlaybackData restores.
        /// </summary>
        private OldRunStatus runStatus = OldRunStatus.NOT_RUN;
        private bool hasDefect = false;
        private UserFormatsData originalScenarioFormats = new UserFormatsData();
        /// <summary>
        /// Stays null until initStats runs, so Stats returns null before then.
        /// </summary>
        private TestStepStatistics stats;
        private string sapUserParametersGroup;
        private string appName; 
        private string txnDescription; 
        private TestStepScreenshotData screenshotData = new TestStepScreenshotData();

        public TestStepStatistics Stats
        {
            get { return stats; }
        }

        /// <summary>
        /// True only for web-recorder steps that have at least one recorded web action.
        /// </summary>
        public bool IsWebStep
        {
            get{
                // The null check comes first so that Any() is never called on a null list.
                return this.PlaybackWebActions != null && this.PlaybackWebActions.Any() && this.RecordingType == RecordingSystemType.WEB_RECORDER;
            }
        }
        
        public string SapUserParametersGroup
        {
            get { return sapUserParametersGroup; }
            set { sapUserParametersGroup = value; }
        }

        public Test Test
        {
            get { return test; }
            set { test = value; }
        }

        public TestTransaction Transaction
        {
            get { return transaction; }
            set { transaction = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public bool IsActivityEdited
        {
            get { return isActivityEdited; }
            set { isActivityEdited = value; }
        }

        public bool IsExpectedEdited
        {
            get { return isExpectedEdited; }
            set { isExpectedEdited = value; }
        }

        public bool IsBadFormat
        {
            get { return isBadFormat; }
            set { isBadFormat = value; }
        }

        public bool IsAddedByUser
        {
            get { return isAddedByUser; }
            set { isAddedByUser = value; }
        }

        public string Activity
        {
            get { return activity; }
            set { activity = value; }
        }

        public String OriginalActivity
        {
          get { return originalActivity;}
          set { originalActivity = value; }
        }
        
        public string ActivityComments
        {
            get { return activityComments; }
            set { activityComments = value; }
        }

        public string ExpectedResult
        {
            get { return expectedResult; }
            set { expectedResult = value; }
        }

        public String OriginalExpectedResult
        {
          get { return originalExpectedResult; }
          set { originalExpectedResult = value; }
        }
        
        public string ExpectedResultComments
        {
            get { return expectedResultComments; }
            set { expectedResultComments = value; }
        }

        public TestStepScreenData ActivityScreen
        {
            get { return activityScreen; }
            set { activityScreen = value; }
        }

        public TestStepScreenData ExpectedScreen
        {
            get { return expectedScreen; }
            set { expectedScreen = value; }
        }

        public List<TestStepField> Inputs
        {
            get { return inputs; }
            set { inputs = value; }
        }

        public List<TestStepCompositeField> CompositeInputs
        {
            get { return compositeInputs; }
            set { compositeInputs = value; }
        }

        public List<TestStepField> Outputs
        {
            get { return outputs; }
            set { outputs = value; }
        }

        public List<TestStepCompositeField> CompositeOutputs
        {
            get { return compositeOutputs; }
            set { compositeOutputs = value; }
        }

        public List<TestStepTable> Tables
        {
            get { return tables; }
            set { tables = value; }
        }

        /// <summary>
        /// Getter only: callers add or remove grids by mutating this map in place.
        /// </summary>
        public Dictionary<string, TestGridView> InputGridViewsMap
        {
            get { return inputGridViewsMap; }
        }

        /// <summary>
        /// A live view of the map's values, so grids added later appear here without re-reading the
        /// property.
        /// </summary>
        public ICollection<TestGridView> InputGridViews
        {
            get { return inputGridViewsMap.Values; }
        }

        /// <summary>
        /// These collection getters hand out the backing lists themselves, so changes made through
        /// them are seen by initAllInputsList and initAllOutputsList on their next run.
        /// </summary>
        public List<TestTextEdit> InputTextEdits
        {
            get { return inputTextEdits; }
        }

        public List<TestTextEdit> OutputTextEdits
        {
            get { return outputTextEdits; }
        }

        public List<PlaybackWebAction> PlaybackWebActions
        {
            get { return playbackWebActions; }
        }

        public List<TestGridView> OutputGridViews
        {
            get { return outputGridViews; }
        }


        public TestStepField FieldWithCursor
        {
            get { return fieldWithCursor; }
            set { fieldWithCursor = value; }
        }

        public TestStepAbstractOperation Operation
        {
            get { return operation; }
            set { operation = value; }
        }

        public TestMessage Message
        {
            get { return msg; }
            set { msg = value; }
        }
        
        public UserFormatsData OriginalScenarioFormats
        {
            get { return originalScenarioFormats; }
            set { originalScenarioFormats = value; }
        }

        public List<TestListProcessingRow> ListProcessingRows
        {
            get { return listProcessingRows; }
            set { listProcessingRows = value; }
        }

        public TestStepScreenshotData ScreenshotData
        {
            get { return screenshotData; }
            set { screenshotData = value; }
        }

        public string AppName
        {
            get { return appName; }
            set { appName = value; }
        }

        public String TxnDescription
        {
            get { return txnDescription; }
            set { txnDescription = value; }
        }

        /// <summary>
        /// Read by IsWebStep and isAutoPlayable. Until set, it holds the enum's default value.
        /// </summary>
        public RecordingSystemType RecordingType { get; set; }

        public Int32 DisplayableActionOrderToCuntinueFrom { get; set; }

        /// <summary>
        /// Returns null when no grid is stored under componentId. A null id makes the dictionary
        /// lookup throw ArgumentNullException.
        /// </summary>
        public TestGridView findInputGridView(string componentId)
        {
            TestGridView gridView = null;
            // On a miss, TryGetValue sets gridView to null, which is what the method then returns.
            inputGridViewsMap.TryGetValue(componentId, out gridView);
            return gridView;
        }

        /// <summary>
        /// Null is rejected so the run result is never null. clearPlaybackData replaces it with a
        /// fresh instance instead.
        /// </summary>
        public StepRunnerResult RunResult
        {
            get { return runResult; }
            set
            {
                if (value == null)
                {
                    throw new NullReferenceException("run result cannot be null");
                }
                runResult = value;
            }
        }

        public String FailureComment
        {
            get { return failureComment; }
            set { failureComment = value; }
        }

        public OldRunStatus RunStatus
        {
            get { return runStatus; }
            set { runStatus = value; }
        }

        public bool HasDefect
        {
            get { return hasDefect; }
            set { hasDefect = value; }
        }

        /// <summary>
        /// Built lazily the first time it is read. Later changes to inputs, grids or text edits are
        /// not reflected until filterFields rebuilds the list.
        /// </summary>
        public List<TestComponent> AllInputs
        {
            get
            {
                // Built at most once per cache lifetime here; later reads return the same list
                // object.
                if (allInputs == null)
                {
                    initAllInputsList();
                }
                return allInputs;
            }
        }

        public List<TestComponent> AllOutputs
        {
            get
            {
                if (allOutputs == null)
                {
                    initAllOutputsList();
                }
                return allOutputs;
            }
        }

        public List<TestTree> InputTrees
        {
            get { return inputTrees; }
        }

        public Dictionary<string, TestTree> InputTreesMap
        {
            get { return inputTreesMap; }
        }
        /// <summary>
        /// Order: plain fields, then every grid cell, then text edits. initCompositeFields groups
        /// by adjacency, so this order affects the result.
        /// </summary>
        private void initAllInputsList()
        {
            // Each call allocates a new list, so a caller still holding the previous AllInputs
            // list keeps the old contents.
            allInputs = new List<TestComponent>();
            foreach (TestStepField field in inputs)
            {
                allInputs.Add(field);
            }
            // Grids are visited in the map's enumeration order, not sorted by id. Each grid
            // contributes all of its cells, in the order the grid exposes them.
            foreach (TestGridView gridView in InputGridViews)
            {
                foreach (TestGridViewCell cell in gridView.Cells)
                {
                    allInputs.Add(cell);
                }
            }
            foreach (TestTextEdit textEdit in inputTextEdits)
            {
                allInputs.Add(textEdit);
            }
        }

        /// <summary>
        /// Mirrors initAllInputsList for outputs, but reads outputGridViews directly as a list, so
        /// grid order is the list order.
        /// </summary>
        private void initAllOutputsList()
        {
            allOutputs = new List<TestComponent>();
            foreach (TestStepField field in outputs)
            {
                allOutputs.Add(field);
            }
            foreach (TestGridView gridView in outputGridViews)
            {
                foreach (TestGridViewCell cell in gridView.Cells)
                {
                    allOutputs.Add(cell);
                }
            }
            foreach (TestTextEdit textEdit in outputTextEdits)
            {
                allOutputs.Add(textEdit);
            }
        }

        /// <summary>
        /// Restores the user-editable texts to the recorded originals and resets the run state. It
        /// also removes this step's correlation keys from the owning test, so the test reference
        /// must be set whenever the message is a correlation message.
        /// </summary>
        public void clearPlaybackData()
        {
            // If no original was recorded, the current text becomes null rather than being kept.
            activity = originalActivity;
            expectedResult = originalExpectedResult;
            runResult = new StepRunnerResult();
            failureComment = null;
            runStatus = OldRunStatus.NOT_RUN;
            hasDefect = false;
            // Only correlation messages have keys to drop. Every CorrelationKey of the message is
            // removed from the test's map.
            if (msg != null && msg.IsCorrelationMsg)
            {
                foreach (TestMessageParam param in msg.CorrelationParams)
                {
                    test.CorrelationsMap.Remove(param.CorrelationKey);	
                }
            }
        }

        /// <summary>
        /// Counts the fields used for statistics: every input component plus the list-processing
        /// rows. Reading AllInputs may build that list here.
        /// </summary>
        public void initStats()
        {
            stats = new TestStepStatistics();
            // Example: 3 plain inputs, one grid with 4 cells, 1 text edit and 2 list-processing
            // rows give 3 + 4 + 1 + 2 = 10. Calling this before filterFields counts fields that
            // filtering later removes.
            stats.NumOfFields = AllInputs.Count + ListProcessingRows.Count;
        }

        public void filterFields()
        {
            // DataUtils.toFilterField decides which fields are dropped. The same predicate is
            // applied to inputs and outputs.
            Predicate<TestStepField> toFilter = new Predicate<TestStepField>(DataUtils.toFilterField);
            // RemoveAll returns the number removed. For example, 2 removals in the step with index
            // 4 log "2 inputs were filtered in step 5".
            int inputsFilteredNum = inputs.RemoveAll(toFilter);
            if (inputsFilteredNum > 0)
            {
                logger.Warn(inputsFilteredNum + " inputs were filtered in step " + (index + 1));
            }
            // Only plain fields are filtered. Grid cells and text edits are untouched but still
            // appear in the rebuilt lists.
            int outputsFilteredNum = outputs.RemoveAll(toFilter);
            if (outputsFilteredNum > 0)
            {
                logger.Warn(outputsFilteredNum + " outputs were filtered in step " + (index + 1));
            }
            // Rebuilt after filtering so that the removed fields do not stay in the cached
            // component lists.
            initAllInputsList();
            // Assigning new lists here also means any list previously returned by AllInputs or
            // AllOutputs no longer matches the step.
            initAllOutputsList();
        }

        /// <summary>
        /// Steps added by the user always need manual handling. SAP steps play automatically, web
        /// steps play only when the web player is enabled, and any other recording type is manual.
        /// </summary>
        public bool isAutoPlayable(bool webPlayerEnabled)
        {
            // This check comes before the recording type, so a user-added SAP step still returns
            // false.
            if (isAddedByUser)
            {
                return false;
            }
            switch (RecordingType)
            {
                case (RecordingSystemType.SAP): return true;
                // A web step here is judged by recording type alone. Unlike IsWebStep, it does not
                // require any recorded web actions.
                case (RecordingSystemType.WEB_RECORDER): return webPlayerEnabled;
                default: return false;
            }
        }
        
    }
}
