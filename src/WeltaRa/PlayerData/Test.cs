/*
 * Holds one test's recorded steps, the data derived from them, and playback state kept between
 * runs. After the steps list is filled, initData must be called: it groups steps into
 * transactions, lets each step filter its fields, indexes correlation message parameters by key,
 * and groups each step's input and output components into composite fields. Until then,
 * Transactions and TransactionsWithManuals are null and getCorrelationMsgParam has nothing to
 * read. RunStatus is recomputed from the steps on every read. clearPlaybackData and
 * clearAutoIgnoreData reset per-run state without touching the derived structures.
 */
using System;
using System.Collections.Generic;
using WeltaRa.Data.Enums;

namespace WeltaRa.PlayerData
{
    public class Test 
    {
        private int id;
        private string name;
        private string description;
        private int taskId;
        private string duration;
        /// <summary>
        /// Non-continued transaction entries, excluding MANUAL recordings among non-auto-playable
        /// steps; null until initTransactionList runs.
        /// </summary>
        private List<TestTransaction> transactions;
        /// <summary>
        /// Every transaction entry created during grouping, including continued and manual ones; a
        /// step's Transaction link may point to an entry that is only in this list.
        /// </summary>
        private List<TestTransaction> transactionsWithManuls;
        /// <summary>
        /// Steps in playback order; RunStatus assumes each step's Index equals its position here.
        /// </summary>
        private List<TestStep> steps = new List<TestStep>();
        /// <summary>
        /// Runtime correlation values, emptied by clearPlaybackData.
        /// </summary>
        private Dictionary<string, string> correlationsMap = new Dictionary<string, string>();
        /// <summary>
        /// Correlation parameters keyed by CorrelationKey, rebuilt by initCorrelationMsgParams and
        /// read by getCorrelationMsgParam.
        /// </summary>
        private Dictionary<string, TestMessageParam> correlationMsgParams;
        private string environment;
        private string taskCategory;
        private UserFormatsData currentUserFormats = new UserFormatsData();
        private List<string> iconNames = new List<string>();
        private Dictionary<PlaybackOverrideFieldModel, List<PlaybackOverrideFieldModel>> overrideFieldsToDescs = new Dictionary<PlaybackOverrideFieldModel, List<PlaybackOverrideFieldModel>>();
        private Dictionary<PlaybackOverrideFieldModel, PlaybackOverrideFieldModel> overridenDescsPerStep = new Dictionary<PlaybackOverrideFieldModel, PlaybackOverrideFieldModel>();
        private List<PlaybackSapUserParameterModel> pausedUserParams = new List<PlaybackSapUserParameterModel>();
        private Dictionary<string, List<PlaybackSapUserParameterModel>> sapUserParametersDic = new Dictionary<string, List<PlaybackSapUserParameterModel>>();
        private int prevExecutionPausedStepIndex;
        private string prevExecutionHtml;
        private int tableSearchLimit;
        private string testName;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string TestName
        {
            get { return testName; }
            set { testName = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>
        /// Only a getter is exposed, so callers fill this existing list in place before calling
        /// initData.
        /// </summary>
        public List<TestStep> Steps
        {
            get { return steps; }
        }

        public Dictionary<string, string> CorrelationsMap
        {
            get { return correlationsMap; }
        }

        public string Environment
        {
            get { return environment; }
            set { environment = value; }
        }

        public string TaskCategory
        {
            get { return taskCategory; }
            set { taskCategory = value; }
        }

        public UserFormatsData CurrentUserFormats
        {
            get { return currentUserFormats; }
            set { currentUserFormats = value; }
        }

        public List<TestTransaction> Transactions
        {
            get { return transactions; }
        }

        public List<TestTransaction> TransactionsWithManuals
        {
            get { return transactionsWithManuls; }
        }

        public Dictionary<PlaybackOverrideFieldModel, List<PlaybackOverrideFieldModel>> OverrideFieldsToDescs
        {
            get { return overrideFieldsToDescs; }
            set { overrideFieldsToDescs = value; }
        }

        public Dictionary<PlaybackOverrideFieldModel, PlaybackOverrideFieldModel> OverridenDescsPerStep
        {
            get { return overridenDescsPerStep; }
            set { overridenDescsPerStep = value; }
        }

        public List<PlaybackSapUserParameterModel> PausedUserParams
        {
            get { return pausedUserParams; }
            set { pausedUserParams = value; }
        }

        public Dictionary<string, List<PlaybackSapUserParameterModel>> SapUserParametersDic
        {
            get { return sapUserParametersDic; }
            set { sapUserParametersDic = value; }
        }

        public int TableSearchLimit
        {
            get { return tableSearchLimit; }
            set { tableSearchLimit = value; }
        }

        /// <summary>
        /// Computed on each read, starting from PASSED. Any FAILED or STOPPED step makes it FAILED,
        /// but the scan continues. A PAUSED step that is last, or whose next step is NOT_RUN,
        /// returns PAUSED at once, even after a failure. Example: PASSED, FAILED, PAUSED, NOT_RUN
        /// gives PAUSED, while a PAUSED step followed by a PASSED step leaves the status unchanged.
        /// </summary>
        public OldRunStatus RunStatus
        {
            get
            {
                OldRunStatus status = OldRunStatus.PASSED;
                foreach (TestStep step in steps)
                {
                    if (step.RunStatus == OldRunStatus.FAILED || step.RunStatus == OldRunStatus.STOPPED)
                    {
                        status = OldRunStatus.FAILED;
                    }
                    else if (step.RunStatus == OldRunStatus.PAUSED)
                    {
                        // Indexing by step.Index + 1 relies on Index matching list position; the
                        // first check keeps the last step from reading past the end.
                        if (step.Index == steps.Count - 1 || steps[step.Index + 1].RunStatus == OldRunStatus.NOT_RUN)
                        {
                            status = OldRunStatus.PAUSED;
                            break;
                        }
                    }

                }
                return status;
            }
        }

        public List<string> IconNames
        {
            get { return iconNames; }
            set { iconNames = value; }
        }

        public int PrevExecutionPausedStepIndex
        {
            get { return prevExecutionPausedStepIndex; }
            set { prevExecutionPausedStepIndex = value; }
        }

        public string PrevExecutionHtml
        {
            get { return prevExecutionHtml; }
            set { prevExecutionHtml = value; }
        }

        /// <summary>
        /// Runs grouping, per-step field filtering, correlation indexing and composite grouping in
        /// that order, so the composite pass reads AllInputs and AllOutputs after each step's
        /// filterFields has run. The flag only affects which steps count as auto-playable.
        /// </summary>
        internal void initData(bool webPlayerEnabled)
        {
            initTransactionList(webPlayerEnabled);
            filterFields();
            initCorrelationMsgParams();
            initCompositeFields();
        }

        private void filterFields()
        {
            foreach (TestStep step in steps)
            {
                step.filterFields();
            }
        }

        /// <summary>
        /// Walks the steps once, creating transaction entries and setting each step's Transaction.
        /// Steps that start or continue a transaction, or web steps from the web recorder, form one
        /// case, and steps that are not auto-playable form another. All other steps inherit the
        /// last non-continued transaction, which is null if none exists yet.
        /// </summary>
        private void initTransactionList(bool webPlayerEnabled)
        {
            // Last application name seen among non-auto-playable steps; a change opens a new entry
            // even without a transaction code.
            string appName = string.Empty;
            transactions = new List<TestTransaction>();
            transactionsWithManuls = new List<TestTransaction>();
            TestTransaction lastTransaction = null;
            foreach (TestStep step in steps)
            {
                // && binds tighter than ||, so this reads as (Operation set and new or continued
                // transaction) or (web recorder web step).
                if (step.Operation != null && (step.Operation.IsNewTransaction || step.ActivityScreen.ContinuedTransaction) ||
                   (step.RecordingType.Equals(RecordingSystemType.WEB_RECORDER) && step.IsWebStep))
                {
                    // A step in this branch with no transaction code creates no entry and keeps
                    // its Transaction unchanged.
                    if (!String.IsNullOrEmpty(step.ActivityScreen.Transaction))
                    {
                        TestTransaction transaction = new TestTransaction();
                        transaction.Transaction = step.ActivityScreen.Transaction;
                        transaction.TransactionDescription = step.ActivityScreen.TransactionDescription;
                        transaction.ContinuedTransaction = step.ActivityScreen.ContinuedTransaction;
                        transaction.StartingStep = step;
                        transactionsWithManuls.Add(transaction);
                        // A continued entry is listed only with the manuals and does not replace
                        // lastTransaction, so its starting step links to the previous
                        // non-continued transaction.
                        if (!step.ActivityScreen.ContinuedTransaction)
                        {
                            transactions.Add(transaction);
                            lastTransaction = transaction;
                        }
                        step.Transaction = lastTransaction;
                    }
                }
                else if (!step.isAutoPlayable(webPlayerEnabled))
                {
                    // Opens an entry when the step has a transaction code or a non-null AppName
                    // different from the last one seen; otherwise the step joins the most recent
                    // entry, if any.
                    if (!string.IsNullOrEmpty(step.ActivityScreen.Transaction) || (step.AppName != null && !step.AppName.Equals(appName)))
                    {
                        TestTransaction transaction = new TestTransaction();
                        transaction.Transaction = step.ActivityScreen.Transaction;
                        transaction.ContinuedTransaction = step.ActivityScreen.ContinuedTransaction;
                        transaction.StartingStep = step;
                        transactionsWithManuls.Add(transaction);
                        // Continued entries and MANUAL recordings stay out of transactions, yet
                        // the step is still linked to its own entry below.
                        if (!transaction.ContinuedTransaction && step.RecordingType != RecordingSystemType.MANUAL)
                        {
                            transactions.Add(transaction);
                        }
                        step.Transaction = transaction;
                        if (step.AppName != null)
                        {
                            appName = step.AppName;
                        }
                    }
                    else if (transactionsWithManuls.Count > 0)
                    {
                        step.Transaction = transactionsWithManuls[transactionsWithManuls.Count - 1];
                    }

                }
                else
                {
                    step.Transaction = lastTransaction;
                }
            }
        }

        /// <summary>
        /// Filled with Dictionary.Add, so two correlation parameters with the same key anywhere in
        /// the test make this throw and stop initData.
        /// </summary>
        private void initCorrelationMsgParams()
        {
            correlationMsgParams = new Dictionary<string, TestMessageParam>();
            foreach (TestStep step in steps)
            {
                TestMessage msg = step.Message;
                if (msg != null && msg.IsCorrelationMsg)
                {
                    foreach (TestMessageParam param in msg.CorrelationParams)
                    {
                        correlationMsgParams.Add(param.CorrelationKey, param);
                    }
                }

            }
        }

        private void initCompositeFields()
        {
            foreach (TestStep step in steps)
            {
                initCompositeFields(step.AllInputs, step.CompositeInputs);
                initCompositeFields(step.AllOutputs, step.CompositeOutputs);
            }
        }

        /// <summary>
        /// Groups consecutive components into composites: a new group starts unless the component
        /// is marked IsContinue and shares the current group's Label. Example: A, A (continue), B
        /// (continue) gives group A with two fields and group B with one. Each component gets a
        /// back-link, which DataUtils.getCompositeFields reads, and groups are appended to the
        /// step's existing list.
        /// </summary>
        private void initCompositeFields(List<TestComponent> fields, List<TestStepCompositeField> compFields)
        {
            TestStepCompositeField lastField = null;
            foreach (TestComponent field in fields)
            {
                if (!field.IsContinue || lastField == null || !string.Equals(lastField.Label, field.Label))
                {
                    lastField = new TestStepCompositeField();
                    lastField.Label = field.Label;
                    compFields.Add(lastField);
                }
                lastField.Fields.Add(field);
                field.CompositeField = lastField;
            }

        }

        /// <summary>
        /// Resets each step's playback data and the correlation map; transactions and correlation
        /// parameters built by initData are kept.
        /// </summary>
        public void clearPlaybackData()
        {
            foreach (TestStep step in steps)
            {
                step.clearPlaybackData();
            }
            correlationsMap.Clear();   
        }

        /// <summary>
        /// Uses the indexer, so an unknown key throws KeyNotFoundException; initData must have run
        /// first.
        /// </summary>
        public TestMessageParam getCorrelationMsgParam(String correlationKey)
        {
            return correlationMsgParams[correlationKey];
        }

        /// <summary>
        /// Resets only the three auto-ignore statistics on each step; other statistics stay as they
        /// are.
        /// </summary>
        public void clearAutoIgnoreData()
        {
            foreach (TestStep step in steps)
            {
                step.Stats.AutoIgnoredFields = false;
                step.Stats.NumOfIgnoredFields = 0;
                step.Stats.WrongCorrelationValueExist = false;
            }
        }

    }
}
