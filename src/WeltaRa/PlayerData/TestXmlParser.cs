/*
 * Builds an in-memory Test from a DownloadPlaybackDataResponse whose playbackXml holds a recorded
 * scenario, covering its ordered steps and each step's screens, fields, tables, grid views, trees,
 * operations and messages. The public parseTestXml entry loads the XML with external resolution
 * turned off and sends every step element through parseStep and the parse* helpers below it. It
 * then copies the response's scalar fields, correlation pairs, override fields, whitelist flags
 * and SAP user parameter groups onto the Test. Steps must exist before the whitelist pass, because
 * that pass marks outputs step by step. XML reads go through a family of read* helpers that take
 * the first matching descendant element and fall back to a default when it is missing or empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using NLog;
using WeltaRa.Data.Enums;
using WeltaRa.Text;
using WeltaRa.Utils;
using WeltaRa.Utils.xml;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// Holds no instance state: apart from the shared logger, every method reads only its arguments
    /// and writes only into the objects it is given or returns.
    /// </summary>
    public class TestXmlParser {
        private const string PREFIX = "";
        /// <summary>
        /// Placeholder HTML put into a step's Activity and ExpectedResult texts, and into their
        /// Original copies, when the step element has no activity or expected_result tag, so later
        /// code never sees null there.
        /// </summary>
        public const string EMPTY_STEP_TEXT = "<html></html>";
        /// <summary>
        /// Tag names read once per step; their texts become the step's OriginalScenarioFormats,
        /// with the date text first mapped through SapDateFormatUtils.GetFormatByTraceKey.
        /// </summary>
        private const string SAP_DECIMAL_FORMAT = "user_decimal_format";
        private const string SAP_DATE_FORMAT = "sap_date_format";

        /// <summary>
        /// Separator between key=value entries in the encoded correlation string;
        /// encdoeCorrelationValues joins on it and decodeCorrelationValues splits on it, so both
        /// sides must use the same char.
        /// </summary>
        private const char CORRELATION_SEP = '|';

        /// <summary>
        /// Shared by every method here, including the Info line that ends each parse and the Debug
        /// lines of correlation decoding.
        /// </summary>
        public static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /**
         * Parse the options playback data and produce the test structure of the scenario
         * 
         * @param playbackData
         * @return the test from the test xml, null if test xml is empty or has no
         * steps
         */
        public static Test parseTestXml(DownloadPlaybackDataResponse playbackData)
        {

            // Returns null only for a null playbackData; an empty or missing playbackXml still
            // yields a Test, filled from the response's scalar fields but with no steps parsed
            // from XML.
            Test test = null;
            if (playbackData != null)
            {
                test = new Test();

                if (!String.IsNullOrEmpty(playbackData.playbackXml))
                {
                    string sanitizedPlaybackXml = XmlSanitizeUtil.SanitizeXmlString(playbackData.playbackXml);

                    XmlDocument xmlDoc = new XmlDocument();
                    var textReader = new global::System.IO.StringReader(sanitizedPlaybackXml);
                    // Setting XmlResolver to null stops XmlDocument from fetching external DTDs or
                    // entities while loading the sanitized text.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(textReader);
                    // XML steps are parsed before readPlaybackData, because MarkWhitelistFields
                    // inside it iterates test.Steps to flag outputs.
                    parseTestXml(xmlDoc, test);
                }

                readPlaybackData(playbackData, test);
                // initData runs last so it sees both the parsed steps and the copied response
                // values.
                test.initData(playbackData.webPlayerEnabled);

                logger.Info("finish parsing playback data: testName=" + test.Name + ", scenarioId=" + test.Id + ", taskId=" + test.TaskId
                        + ", number of steps=" + test.Steps);
            }

            return test;
        }

        /// <summary>
        /// Copies the response's scalar fields straight onto the Test, then derives the map- and
        /// list-shaped values: correlations, override descriptions, whitelist flags and SAP
        /// parameter groups.
        /// </summary>
        private static void readPlaybackData(DownloadPlaybackDataResponse playbackData, Test test) {

            test.Id = playbackData.scenarioId;
            test.TaskId = playbackData.taskId;
            test.Name = playbackData.scenarioName;
            test.Description = playbackData.scenarioDesc;
            test.TaskCategory = playbackData.taskCategory;
            test.Duration = playbackData.duration;
            test.TestName = playbackData.tmTestName;
            test.PrevExecutionPausedStepIndex = playbackData.prevExecutionPausedStepIndex;
            
            string correlationValues = playbackData.correlationValues;
            // Entries go into the Test's existing CorrelationsMap rather than a new map; a key
            // repeated in the string, or one already in the map, makes Dictionary.Add throw.
            decodeCorrelationValues(test.CorrelationsMap, correlationValues);
            test.PrevExecutionHtml = playbackData.prevExecutionHtml;
            test.OverrideFieldsToDescs = buildOverrideFieldsToDescs(playbackData.overrideFields, playbackData.overrideDescriptionFields);
            // Needs test.Steps to be filled already; see parseTestXml.
            MarkWhitelistFields(playbackData.whiteListFields, test);
            test.SapUserParametersDic = convertSapUserParametersListToDictionary(playbackData.sapUserParameters);
        }

        /// <summary>
        /// Returns only the parameters whose groupId is the empty string, using the grouping below:
        /// for items (groupId "", p1), (groupId "A", p2), (groupId "", p3) the result is [p1, p3].
        /// </summary>
        public static List<PlaybackSapUserParameterModel> convertPausedParams(List<PlaybackSapUserParameters> playbackParams)
        {
            Dictionary<string, List<PlaybackSapUserParameterModel>> paramsDic = convertSapUserParametersListToDictionary(playbackParams);
            List<PlaybackSapUserParameterModel> ret = new List<PlaybackSapUserParameterModel>();
            // TryGetValue sets ret to null when no item has an empty groupId, so the else branch
            // returns a fresh empty list instead.
            if (paramsDic.TryGetValue(string.Empty, out ret))
            {
                return ret;
            }
            else
            {
                return new List<PlaybackSapUserParameterModel>();
            }
        }

        /// <summary>
        /// Groups the parameters by groupId while keeping input order inside each group: (g "",
        /// p1), (g "A", p2), (g "", p3) gives {"": [p1, p3], "A": [p2]}. A null groupId cannot be a
        /// Dictionary key, so ContainsKey throws ArgumentNullException for it, and a null list
        /// makes the foreach throw.
        /// </summary>
        public static Dictionary<string, List<PlaybackSapUserParameterModel>> convertSapUserParametersListToDictionary(List<PlaybackSapUserParameters> sapUserParams)
        {
            Dictionary<string, List<PlaybackSapUserParameterModel>> ret = new Dictionary<string, List<PlaybackSapUserParameterModel>>();
            foreach (var item in sapUserParams)
            {
                if (!ret.ContainsKey(item.groupId))
                {
                    ret.Add(item.groupId, new List<PlaybackSapUserParameterModel>());
                }
                PlaybackSapUserParameterModel param = new PlaybackSapUserParameterModel(item.pid, item.value);
                ret[item.groupId].Add(param);
            }
            return ret;
        }

        /// <summary>
        /// Maps each override field to the description fields that point at it; every override
        /// field becomes a key in input order, with a list that may stay empty.
        /// </summary>
        private static Dictionary<PlaybackOverrideFieldModel, List<PlaybackOverrideFieldModel>> buildOverrideFieldsToDescs(
           List<PlaybackOverrideField> overrideFields, List<PlaybackOverrideField> overrideDescriptionFields) {
           
            Dictionary<PlaybackOverrideFieldModel, List<PlaybackOverrideFieldModel>> fieldsToDescs = new Dictionary<PlaybackOverrideFieldModel, List<PlaybackOverrideFieldModel>>(); 
            Dictionary<int, PlaybackOverrideFieldModel> idsToFields = new Dictionary<int, PlaybackOverrideFieldModel>();
            foreach (PlaybackOverrideField field in overrideFields) {
                PlaybackOverrideFieldModel model = new PlaybackOverrideFieldModel(field.transaction, field.screenNumber, field.program, field.fieldName);
                List<PlaybackOverrideFieldModel> descs = new List<PlaybackOverrideFieldModel>();
                fieldsToDescs.Add(model, descs);
                // idsToFields lets the second loop find a field by its numeric id; a repeated id
                // makes this Add throw ArgumentException, as does fieldsToDescs.Add when two
                // models compare equal.
                idsToFields.Add(field.id, model);
            }

            foreach (PlaybackOverrideField descField in overrideDescriptionFields) {
                PlaybackOverrideFieldModel fieldModel;
                List<PlaybackOverrideFieldModel> description;
                // A description field joins the list of the override field whose id equals its
                // valueFieldId; others are dropped. Example: override field id 7 and description
                // fields with valueFieldId 7, 7 and 9 give that field two descriptions, and the
                // third is ignored.
                if (idsToFields.TryGetValue(descField.valueFieldId, out fieldModel) && fieldsToDescs.TryGetValue(fieldModel, out description)) {
                    PlaybackOverrideFieldModel descFieldModel = new PlaybackOverrideFieldModel(descField.transaction,
                        descField.screenNumber, descField.program, descField.fieldName);
                    description.Add(descFieldModel);
                }
            }

            return fieldsToDescs;
        }

        /// <summary>
        /// For each step, picks the whitelist entries that apply to its expected screen and flags
        /// every output component whose Name equals one of their fieldName values; whiteListFields
        /// is only touched when at least one step exists.
        /// </summary>
        private static void MarkWhitelistFields(List<PlaybackOverrideField> whiteListFields, Test test)
        {

            foreach (TestStep step in test.Steps)
            {
                // A null program, a screenNumber of 0 or a null transaction act as wildcards, and
                // program and transaction compare case-insensitively. For example an entry
                // (program null, screen 100, transaction "va01", field "F1") matches a step whose
                // expected screen is number 100 in transaction "VA01" under any program, and flags
                // that step's output named "F1".
                List<string> currentStepWhitelistFields = whiteListFields.FindAll(
                    delegate(PlaybackOverrideField field) { return (field.program == null || String.Equals(field.program, step.ExpectedScreen.ProgramName, StringComparison.InvariantCultureIgnoreCase)) && 
                        (field.screenNumber == 0 || field.screenNumber == step.ExpectedScreen.ScreenNumber) &&
                        (field.transaction == null || String.Equals(field.transaction, step.ExpectedScreen.Transaction, StringComparison.InvariantCultureIgnoreCase)); }
                    ).ConvertAll<string>(delegate(PlaybackOverrideField x) { return x.fieldName; });

                foreach (TestComponent outputComponent in step.AllOutputs)
                {
                    // This Name comparison is exact and case-sensitive, since
                    // List<string>.Contains uses default string equality.
                    if (currentStepWhitelistFields.Contains(outputComponent.Name))
                        outputComponent.IsWhitelisted = true;
                }
              
            }
        }
        private static void parseTestXml(XmlDocument doc, Test test)
        {
            logger.Info("start parsing test xml...");
            // Any exception, including one rethrown by parseStep or a missing scenario element
            // (NullReferenceException), is logged and thrown on, so no partial test is returned.
            try
            {
                // Only the first scenario element is used; step and icon elements are collected
                // from anywhere beneath it.
                XmlElement scenarioNode = (XmlElement)doc.GetElementsByTagName("scenario").Item(0);
                // GetElementsByTagName searches all descendants, so a step element nested at any
                // depth under the scenario is parsed as a step too.
                XmlNodeList steps = scenarioNode.GetElementsByTagName("step");
                int stepIndex = 0;
                foreach (XmlNode stepNode in steps)
                {
                    TestStep step = parseStep(stepNode);
                    step.Test = test;
                    // Index follows document order, counting from 0.
                    step.Index = stepIndex++;
                    test.Steps.Add(step);
                }
                // Icon names are appended after the steps, each as the InnerText of one icon
                // element.
                readStringsToList(scenarioNode, "icon", test.IconNames);
            }
            catch (Exception e)
            {
                logger.FatalException("error while parsing test xml. cannot load test player", e);
                throw;
            }
        }

        /// <summary>
        /// Parses one step element. Failures split on abortBeforeFirstScreen: an exception before
        /// it is set, while reading the activity and expected texts, is wrapped and rethrown and
        /// aborts the whole test parse; an exception after it flags the step IsBadFormat, and the
        /// partly filled step is still returned and added.
        /// </summary>
        private static TestStep parseStep(XmlNode stepNode)
        {
            TestStep testStep = new TestStep();
            XmlElement stepElement = (XmlElement)stepNode;
            bool abortBeforeFirstScreen = false;
            try
            {
                testStep.Activity = readValue(stepElement, "activity");
                testStep.OriginalActivity = testStep.Activity;

                // A missing activity tag gives null, so both the working and original texts fall
                // back to EMPTY_STEP_TEXT; an empty tag gives "" and is kept as is.
                if (testStep.Activity == null)
                {
                    testStep.Activity = EMPTY_STEP_TEXT;
                    testStep.OriginalActivity = EMPTY_STEP_TEXT;
                }

                testStep.ActivityComments = readValue(stepElement, "activity_comments");
                // The step counts as edited only when its activity comments hold non-whitespace
                // text; null, "" and "  " all give false.
                testStep.IsActivityEdited = (!(testStep.ActivityComments == null || testStep.ActivityComments.Trim().Length == 0));
                testStep.ExpectedResult = readValue(stepElement, "expected_result");

                if (testStep.ExpectedResult == null)
                {
                    testStep.ExpectedResult = EMPTY_STEP_TEXT;
                    testStep.OriginalExpectedResult = EMPTY_STEP_TEXT;
                }

                // Runs after the fallback above, so the original copy is EMPTY_STEP_TEXT when the
                // tag is missing and the read text otherwise.
                testStep.OriginalExpectedResult = testStep.ExpectedResult;
                testStep.ExpectedResultComments = readValue(stepElement, "expected_comments");
                testStep.IsExpectedEdited = (!(testStep.ExpectedResultComments == null || testStep.ExpectedResultComments.Trim().Length == 0));

                // From here on a failure no longer aborts the test; see the catch below.
                abortBeforeFirstScreen = true;

                parseAllScreenFields(testStep, stepElement);

                // Read after the screen fields, so a value Boolean.Parse rejects, such as "1",
                // marks the step bad format and leaves every later property unread.
                testStep.IsAddedByUser = readBoolValue(stepElement, "is_added_by_user", false);


                // The date format text is translated by SapDateFormatUtils, while the decimal
                // format keeps the raw text.
                SapDateFormat format = WeltaRa.Text.SapDateFormatUtils.GetFormatByTraceKey(readValue(stepElement, SAP_DATE_FORMAT));
                testStep.OriginalScenarioFormats.DateFormat = format;
                testStep.OriginalScenarioFormats.DecimalFormat = readValue(stepElement, SAP_DECIMAL_FORMAT);

                //Load SAP user parameters group       
                testStep.SapUserParametersGroup = readValue(stepElement, "user_parameters_group_id");

                // Web actions come from every playback_web_action element anywhere inside the
                // step.
                XmlNodeList webActions = stepElement.GetElementsByTagName("playback_web_action");
                ParsePlaybackWebActions(testStep, webActions, testStep.PlaybackWebActions);

                testStep.AppName = readValue(stepElement, "app_name");
                testStep.TxnDescription = readValue(stepElement, "txn_description");
                string recordSys = readValue(stepElement, "recording_type");
                // A missing or empty recording_type means SAP. Otherwise Enum.Parse is
                // case-sensitive and also accepts numeric text; an unknown name throws, which at
                // this point makes the step bad format.
                if (String.IsNullOrEmpty(recordSys)) {
                    testStep.RecordingType = RecordingSystemType.SAP;
                } else {
                    testStep.RecordingType = (RecordingSystemType) Enum.Parse(typeof (RecordingSystemType), recordSys);
                }

                // Screenshot data is parsed last, so any failure above leaves it unread.
                parseScreenshotData(testStep, stepElement);

            }
            catch (Exception e)
            {
                if (abortBeforeFirstScreen)
                {
                    testStep.IsBadFormat = true;
                    logger.FatalException("Error while parsing step fields. Step will be flagged as \"Bad Format\" step.", e);
                }

                // fatal error, can't continue
                else
                {
                    logger.FatalException("Error while parsing step fields. can't continue with current parsing", e);
                    // The wrapping Exception keeps the original as InnerException; parseTestXml
                    // then logs once more and rethrows it.
                    throw new Exception("Error while parsing step fields. can't continue with current parsing", e);
                }
            }

            // initStats runs for every returned step, bad-format ones included, after all parsing
            // has finished.
            testStep.initStats();
            return testStep;
        }

        /// <summary>
        /// Fills the step's screens, component lists, cursor field, trees, operation and message.
        /// Each list takes every matching descendant of the step element, while screens, cursor
        /// field, operation and message take only the first match.
        /// </summary>
        private static void parseAllScreenFields(TestStep step, XmlElement stepElement)
        {
            XmlNodeList activityScreenNodes = stepElement.GetElementsByTagName("activity_screen");
            // parseScreenData writes into the step's existing ActivityScreen and ExpectedScreen
            // objects; a missing element leaves that object as it was.
            if (activityScreenNodes.Count > 0)
            {
                parseScreenData(step.ActivityScreen, activityScreenNodes[0]);
            }
            XmlNodeList expectedScreenNodes = stepElement.GetElementsByTagName("expected_screen");
            if (expectedScreenNodes.Count > 0)
            {
                parseScreenData(step.ExpectedScreen, expectedScreenNodes[0]);
            }
            XmlNodeList fieldNodes = stepElement.GetElementsByTagName("input");
            // Inputs and outputs share parseFields; each parsed field gets its TestStep
            // back-reference there.
            parseFields(step, fieldNodes, step.Inputs);
            XmlNodeList outputNodes = stepElement.GetElementsByTagName("output");
            parseFields(step, outputNodes, step.Outputs);
            XmlNodeList tableNodes = stepElement.GetElementsByTagName("table");
            parseTables(step, tableNodes, step.Tables);
            XmlNodeList gridViewNodes = stepElement.GetElementsByTagName("input_grid_view");
            // Input grid views go into a map keyed by Id and outputs into a plain collection; the
            // two parseGridViews overloads differ only in the Add they use.
            parseGridViews(step, gridViewNodes, step.InputGridViewsMap);
            XmlNodeList outgridViewNodes = stepElement.GetElementsByTagName("output_grid_view");
            parseGridViews(step, outgridViewNodes, step.OutputGridViews);
            XmlNodeList listProcessingNodes = stepElement.GetElementsByTagName("list_processing_row");
            parseListPrcoessing(step, listProcessingNodes, step.ListProcessingRows);
            XmlNodeList textEditNodes = stepElement.GetElementsByTagName("input_text_edit");
            parseTextEdits(step, textEditNodes, step.InputTextEdits);
            XmlNodeList outputTextEditNodes = stepElement.GetElementsByTagName("output_text_edit");
            parseTextEdits(step, outputTextEditNodes, step.OutputTextEdits);
            XmlNodeList fieldWithCursor = stepElement.GetElementsByTagName("field_with_cursor");


            if (fieldWithCursor.Count > 0)
            {
                // Only the first field_with_cursor counts; it is parsed like a field but not added
                // to Inputs or Outputs.
                step.FieldWithCursor = parseField(fieldWithCursor[0]);
                step.FieldWithCursor.TestStep = step;
            }
            XmlNodeList treeNodes = stepElement.GetElementsByTagName("input_tree");
            parseTrees(step, treeNodes, step.InputTrees, step.InputTreesMap);            
            XmlNodeList operationNodes = stepElement.GetElementsByTagName("operation");
            TestStepAbstractOperation operation = null;
            // A normal operation element wins; gui_operation is read only when no operation
            // element exists anywhere in the step.
            if (operationNodes.Count > 0)
            {
                operation = parseNormalOperation(operationNodes[0]);
                // For a field operation the nested field also gets its TestStep set; menu, tab and
                // plain operations carry no field.
                if (operation is TestStepFieldOperation) {
                    TestStepField field = ((TestStepFieldOperation) operation).Field;
                    if (field != null) {
                        field.TestStep = step;
                    }
                }
            }
            else {
                // no normal operation event. check if there's a gui operation event
                XmlNodeList guiOperationNodes = stepElement.GetElementsByTagName("gui_operation");
                if (guiOperationNodes.Count > 0)
                {
                    operation = parseGuiOperation(guiOperationNodes[0]);
                }
            }

            // Both operation kinds get their TestStep back-reference here; with neither element
            // present step.Operation is left unchanged.
            if (operation != null) {
                operation.TestStep = step;
                step.Operation = operation;
            }
            XmlNodeList messageNodes = stepElement.GetElementsByTagName("message");
            // Only the first message element is parsed.
            if (messageNodes != null && messageNodes.Count > 0)
            {
                TestMessage message = parseMessage(messageNodes[0]);
                step.Message = message;
            }
        }

        /// <summary>
        /// Each tree is stored twice, in order in the list and by Id in the map; a repeated or null
        /// Id makes the map Add throw, which inside parseStep marks the step bad format.
        /// </summary>
        private static void parseTrees(TestStep step, XmlNodeList treeNodes, List<TestTree> trees, Dictionary<String, TestTree> treesMap)
        {
            foreach (XmlNode treeNode in treeNodes)
            {
                TestTree tree = parseTree(step, treeNode);
                if (tree != null)
                {
                    tree.TestStep = step;
                    trees.Add(tree);
                    treesMap.Add(tree.Id, tree);
                }
            }
        }

        /// <summary>
        /// parseComponent reads name, id and index with the first-descendant rule, so when the tree
        /// element lacks its own tag the value can come from a node element nested in it.
        /// </summary>
        private static TestTree parseTree(TestStep step, XmlNode treeNode)
        {
            XmlElement treeElement = (XmlElement)treeNode;
            TestTree tree = new TestTree();
            parseComponent(treeElement, tree);

            // tree_type falls back to -1 when missing or empty.
            tree.TreeType = readIntValue(treeElement, "tree_type", -1);
            XmlNodeList focusedNodeElem = treeElement.GetElementsByTagName("focused_node");
            if (focusedNodeElem.Count > 0)
            {
                tree.FocusedNode = parseTreeNode(focusedNodeElem[0]);
            }

            XmlNodeList topNodeElem = treeElement.GetElementsByTagName("top_node");
            if (topNodeElem.Count > 0)
            {
                tree.TopNode = parseTreeNode(topNodeElem[0]);
            }

            // Selected, unselected, expanded and collapsed nodes each become separate TestTreeNode
            // instances, even when the same key appears in several lists.
            parseTreeNodes(treeElement.GetElementsByTagName("selected_node"), tree.SelectedNodes);
            parseTreeNodes(treeElement.GetElementsByTagName("unselected_node"), tree.UnselectedNodes);
            
            XmlNodeList selItemNodeElem = treeElement.GetElementsByTagName("selected_item_node");
            if (selItemNodeElem.Count > 0)
            {
                tree.SelectedItemNode = parseTreeNode(selItemNodeElem[0]);
            }

            // selected_item_key is read whether or not a selected_item_node exists.
            tree.SelectedItemKey = readValue(treeElement, "selected_item_key");

            parseTreeNodes(treeElement.GetElementsByTagName("expanded_node"), tree.ExpandedNodes);
            parseTreeNodes(treeElement.GetElementsByTagName("collapsed_node"), tree.CollapsedNodes);

            readStringsToList(treeElement, "selected_column", tree.SelectedColumns);
            readStringsToList(treeElement, "unselected_column", tree.UnselectedColumns);

            return tree;
        }

        private static void parseTreeNodes(XmlNodeList treeNodeList, List<TestTreeNode> nodes)
        {
            foreach (XmlNode treeNodeElem in treeNodeList)
            {
                TestTreeNode node = parseTreeNode(treeNodeElem);                
                nodes.Add(node);                
            }
        }        

        /// <summary>
        /// Shared by trees and GUI tree operations. index defaults to -1, and path is a list of
        /// integers where any non-integer entry throws FormatException.
        /// </summary>
        private static TestTreeNode parseTreeNode(XmlNode xmlTreeNode)
        {
            XmlElement treeNodeElem = (XmlElement)xmlTreeNode;
            TestTreeNode node = new TestTreeNode();
            parseComponent(treeNodeElem, node);
            node.Key = readValue(treeNodeElem, "key");
            node.Index = readIntValue(treeNodeElem, "index", -1);
            node.Text = readValue(treeNodeElem, "text");
            node.CorrelationKey = readValue(treeNodeElem, "correlation_key");

            readIntegersToList(treeNodeElem, "path", node.Path);
            readStringsToList(treeNodeElem, "parent_key", node.ParentKeys);
            readStringsToList(treeNodeElem, "parent_text", node.ParentTexts);            
            return node;
        }

        private static void parseScreenData(TestStepScreenData screenData, XmlNode screenNode)
        {
            XmlElement screenElement = (XmlElement)screenNode;
            screenData.Transaction = readValue(screenElement, "transaction");
            screenData.TransactionDescription = readValue(screenElement, "transaction_description");
            screenData.ProgramName = readValue(screenElement, "program_name");
            // ScreenNumber keeps its current value when the tag is missing, while the text
            // properties become null.
            screenData.ScreenNumber = readIntValue(screenElement, "screen_number", screenData.ScreenNumber);
            screenData.ScreenDescription = readValue(screenElement, "screen_description");
            string val = readValue(screenElement, "continued_transaction");
            // A missing or empty continued_transaction means false; other text goes to
            // Boolean.Parse, which accepts "true" or "false" in any case and throws on anything
            // else.
            if (String.IsNullOrEmpty(val)) {
                screenData.ContinuedTransaction = false;
            } else {
                screenData.ContinuedTransaction = Boolean.Parse(val);
            }
            readStringsToList(screenElement, "active_tab", screenData.ActiveTabs);
            XmlNodeList toggleButtonsNodes = screenElement.GetElementsByTagName("toggle_buttons");
            parseToggleButtons(screenData, toggleButtonsNodes);
        }

        private static void parseFields(TestStep step, XmlNodeList fieldNodes, List<TestStepField> fields)
        {
            foreach (XmlNode fieldNode in fieldNodes)
            {
                TestStepField field = parseField(fieldNode);
                if (field != null)
                {
                    field.TestStep = step;
                    fields.Add(field);
                }
            }
        }

        /// <summary>
        /// The boolean flags default to the field's own current values, so a missing tag leaves
        /// what TestStepField starts with. parseComponent has already set IsParameter and
        /// ParameterName from the same tags, and they are read again here.
        /// </summary>
        private static TestStepField parseField(XmlNode fieldNode)
        {
            XmlElement fieldElement = (XmlElement)fieldNode;
            TestStepField field = new TestStepField();
            parseComponent(fieldElement, field);
            field.Label = readValue(fieldElement, "label");
            field.Value = readValue(fieldElement, "value");
            field.IsParameter = readBoolValue(fieldElement, "is_parameter", field.IsParameter);
            field.ParameterName = readValue(fieldElement, "parameter_name");
            field.IsContinue = readBoolValue(fieldElement, "is_continue", field.IsContinue);
            field.IsIndirectInput = readBoolValue(fieldElement, "is_indirect_input", field.IsIndirectInput);
            // Only the first owner_table counts; it is parsed as a full table with its own
            // selected cells but gets no TestStep link.
            XmlNodeList ownerTableElems = fieldElement.GetElementsByTagName("owner_table");
            if (ownerTableElems != null && ownerTableElems.Count > 0)
            {
                TestStepTable ownerTable = parseTable(ownerTableElems[0]);
                field.OwnerTable = ownerTable;
            }
            return field;
        }

        /// <summary>
        /// Fills the properties every component type shares. Most flags keep the component's
        /// current value when their tag is missing, but is_correlation_from_output falls back to
        /// false.
        /// </summary>
        private static void parseComponent(XmlElement compElement, TestComponent comp)
        {
            comp.Name = readValue(compElement, "name");            
            comp.Id = readValue(compElement, "id");
            comp.IdentifierPrefix = readValue(compElement, "identifier_prefix");
            comp.IdentifierSuffix = readValue(compElement, "identifier_suffix");
            comp.Index = readIntValue(compElement, "index", comp.Index);
            comp.CorrelationKey = readValue(compElement, "correlation_key");
            comp.IsCorrelationFromOutput = readBoolValue(compElement, "is_correlation_from_output", false);
            comp.IsDateField = readBoolValue(compElement, "is_date", comp.IsDateField);
            comp.IsTimeField = readBoolValue(compElement, "is_time", comp.IsTimeField);
            comp.IsToday = readBoolValue(compElement, "is_today", comp.IsToday);
            comp.IsParameter = readBoolValue(compElement, "is_parameter", comp.IsParameter);
            comp.ParameterName = readValue(compElement, "parameter_name");
            // date_full_str is read only after is_date has set IsDateField, so these two reads
            // must stay in this order.
            if (comp.IsDateField)
            {
                comp.DateFullStr = readValue(compElement, "date_full_str");
            }
            // sap_type and container values are appended to the existing lists, one per matching
            // element in document order; a non-integer sap_type throws.
            readIntegersToList(compElement, "sap_type", comp.SapTypes);
            readStringsToList(compElement, "container", comp.Containers);            
        }

        private static void parseTables(TestStep step, XmlNodeList tableNodes, List<TestStepTable> tables)
        {
            foreach (XmlNode tableNode in tableNodes)
            {
                TestStepTable table = parseTable(tableNode);
                if (table != null)
                {
                    table.TestStep = step;
                    tables.Add(table);
                }
            }
        }

        /// <summary>
        /// Selected and unselected row indexes are integers, and a non-integer entry throws. Each
        /// selected cell points back to the table before addSelectedCell is called.
        /// </summary>
        private static TestStepTable parseTable(XmlNode tableNode)
        {
            XmlElement tableElement = (XmlElement)tableNode;
            TestStepTable table = new TestStepTable();
            parseComponent(tableElement, table);
            
            readIntegersToList(tableElement, "selected_row", table.SelectedRowsIndex);
            readIntegersToList(tableElement, "unselected_row", table.UnSelectedRowsIndex);
            table.IsLoopTable = readBoolValue(tableElement, "is_loop_table", table.IsLoopTable);

            foreach (XmlNode selectCellElem in tableElement.GetElementsByTagName("selected_cell"))
            {
                TestTableCell tableCell = parseTableCell(selectCellElem);
                if (tableCell != null)
                {
                    tableCell.Table = table;
                    table.addSelectedCell(tableCell);
                }
            }
            return table;
        }

        private static TestTableCell parseTableCell(XmlNode cellNode)
        {
            XmlElement cellElement = (XmlElement)cellNode;
            TestTableCell cell = new TestTableCell();
            parseComponent(cellElement, cell);
            
            // Row index is a long, with -1 meaning not given.
            cell.RowIndex = readLongValue(cellElement, "row_index", -1);
            cell.ColumnName = readValue(cellElement, "col_name");
            cell.ColumnTitle = readValue(cellElement, "col_title");
            cell.Value = readValue(cellElement, "value");
            return cell;
        }

        /// <summary>
        /// Adds into a map keyed by Id; a repeated Id throws ArgumentException.
        /// </summary>
        private static void parseGridViews(TestStep step, XmlNodeList gridViewNodes, Dictionary<string, TestGridView> gridViews)
        {
            foreach (XmlNode gridViewNode in gridViewNodes)
            {
                TestGridView gridView = parseGridView(step, gridViewNode);
                if (gridView != null) {
                    gridView.TestStep = step;
                    gridViews.Add(gridView.Id, gridView);
                }
            }
        }

        /// <summary>
        /// Same as the map form but keeps every grid view, duplicates included, in the collection's
        /// own order.
        /// </summary>
        private static void parseGridViews(TestStep step, XmlNodeList gridViewNodes, ICollection<TestGridView> gridViews) {
            foreach (XmlNode gridViewNode in gridViewNodes) {
                TestGridView gridView = parseGridView(step, gridViewNode);
                if (gridView != null) {
                    gridView.TestStep = step;
                    gridViews.Add(gridView);
                }
            }
        }

        /// <summary>
        /// Reads four kinds of cell: plain cells, selected cells, focus row cells and the cell with
        /// the cursor. Each kind is parsed on its own, so a cell listed both as plain and as
        /// selected yields two distinct instances.
        /// </summary>
        private static TestGridView parseGridView(TestStep step, XmlNode gridViewNode)
        {
            XmlElement gridViewElement = (XmlElement)gridViewNode;
            TestGridView gridView = new TestGridView();
            parseComponent(gridViewElement, gridView);

            // Selected rows stay as raw text here, whereas tables parse row indexes into integers.
            gridView.SelectedRowsIndex = readValue(gridViewElement, "selected_rows");
            gridView.IsSelectAllRows = readBoolValue(gridViewElement, "is_select_all_rows", false);
            gridView.IsUnSelectAllRows = readBoolValue(gridViewElement, "is_unselect_all_rows", false);

            readStringsToList(gridViewElement, "selected_column", gridView.SelectedColumns);

            // Tag matching is by exact name, so "cell" does not pick up selected_cell or
            // focus_row_cell elements.
            foreach (XmlNode gridViewCellNode in gridViewElement.GetElementsByTagName("cell"))
            {
                TestGridViewCell gridViewCell = parseGridViewCell(gridViewCellNode);
                if (gridViewCell != null)
                {
                    gridView.Cells.Add(gridViewCell);
                    gridViewCell.GridView = gridView;
                    gridViewCell.TestStep = step;
                }
            }

            foreach (XmlNode gridViewCellNode in gridViewElement.GetElementsByTagName("selected_cell"))
            {
                TestGridViewCell gridViewCell = parseGridViewCell(gridViewCellNode);
                if (gridViewCell != null)
                {
                    gridViewCell.GridView = gridView;
                    gridViewCell.TestStep = step;
                    gridView.addSelectedCell(gridViewCell);
                }
            }

            //parsing the focus row cells
            foreach (XmlNode focusRowCellNode in gridViewElement.GetElementsByTagName("focus_row_cell"))
            {
                TestGridViewCell focusRowCell = parseGridViewCell(focusRowCellNode);

                if (focusRowCell != null)
                {
                    focusRowCell.GridView = gridView;
                    focusRowCell.TestStep = step;                  
                    gridView.addFocusRowCell(focusRowCell);                    
                }
            }

            //Parsing the cursor cell
            foreach (XmlNode focusCellNode in gridViewElement.GetElementsByTagName("cell_with_cursor"))
            {
                // If the focus row already holds a cell with the same column name, that instance
                // replaces the newly parsed one, so the focus row and its cursor cell share one
                // object.
                TestGridViewCell focusRowCell = parseGridViewCell(focusCellNode);

                if (focusRowCell != null)
                {
                    if (gridView.FocusRow != null && gridView.FocusRow.FocusRow != null)
                    {
                        TestGridViewCell match = gridView.FocusRow.FocusRow.findCell(focusRowCell.ColumnName);
                        if (match != null)
                        {
                            //we want to have the same instance for all "sub object"
                            //so we switch to the one in the parsed focus row
                            focusRowCell = match;
                        }
                    }
                    else
                    {
                        focusRowCell.GridView = gridView;
                        focusRowCell.TestStep = step;
                    }
                }

                // With several cell_with_cursor elements, each overwrites the previous, so the
                // last one is kept.
                gridView.FocusRow.FocusCell = focusRowCell;
            }
            return gridView;
        }

        /// <summary>
        /// Same shape as parseTableCell but builds a TestGridViewCell; the callers set its grid
        /// view and step back-references.
        /// </summary>
        private static TestGridViewCell parseGridViewCell(XmlNode cellNode)
        {
            XmlElement cellElement = (XmlElement)cellNode;
            TestGridViewCell cell = new TestGridViewCell();
            parseComponent(cellElement, cell);
            cell.RowIndex = readLongValue(cellElement, "row_index", -1);
            cell.ColumnName = readValue(cellElement, "col_name");
            cell.ColumnTitle = readValue(cellElement, "col_title");
            cell.Value = readValue(cellElement, "value");
            return cell;
        }               

        /// <summary>
        /// Text edits are added in document order; parseTextEdit never returns null, so every
        /// element is kept.
        /// </summary>
        private static void parseTextEdits(TestStep step, XmlNodeList textEditNodes, List<TestTextEdit> textEditsList)
        {
            foreach (XmlNode textEditElem in textEditNodes)
            {
                TestTextEdit textEdit = parseTextEdit(textEditElem);
                if (textEdit != null)
                {
                    textEdit.TestStep = step;
                    textEditsList.Add(textEdit);
                }
            }
        }

        /// <summary>
        /// Parses playback web actions
        /// </summary>
        /// <param name="step">The test step the contains the web actions results</param>
        /// <param name="webActionNodes">The collection of playback web action xml nodes</param>
        /// <param name="playbackWebActions">The collection to write parsed results into</param>
        private static void ParsePlaybackWebActions(TestStep step, XmlNodeList webActionNodes, List<PlaybackWebAction> playbackWebActions)
        {
            foreach (XmlNode current in webActionNodes)
            {
                XmlElement element = (XmlElement)current;

                // The DOM element is built first so the web action can reuse its Text as Value.
                PlaybackWebActionElement playbackDomElement = new PlaybackWebActionElement()
                {
                    Name = readValue(element, "dom_element_name"),
                    Id = readValue(element, "dom_element_id"),
                    Title = readValue(element, "dom_element_title"),
                    Text = readValue(element, "dom_element_text"),
                    XPath = readValue(element, "dom_element_xpath"),
                    TagName = readValue(element, "dom_element_tag_name"),
                    Type = readValue(element, "dom_element_type"),
                    Html = readValue(element, "dom_element_html")
                };

                // action_order defaults to 0 and must be an integer, while display_order becomes
                // null when missing or not an integer. dom_html_string_zip is base64-decoded, and
                // invalid base64 throws FormatException.
                PlaybackWebAction webAction = new PlaybackWebAction()
                {
                    ActionOrder = readIntValue(element, "action_order", 0),
                    BrowserType = readValue(element, "browser_type"),
                    Comment = readValue(element, "comment"),
                    Iframes = readValue(element, "frame_list"),
                    NavigationUrl = readValue(element, "navigation_url"),
                    SelectedValue = readValue(element, "selected_value"),
                    DomBrowserHwnd = readValue(element, "dom_browser_hwnd"),
                    DomHtmlZip = ReadByteArrayValue(element, "dom_html_string_zip"),
                    DisplayOrder = readNullableIntValue(element, "display_order"),
                    IsIgnoreRule = readBoolValue(element, "ignore_rule", false),
                    IsWebNavigation = readBoolValue(element, "web_navigation", false),
                    DomElement = playbackDomElement,
                    Value = playbackDomElement.Text,
                    TestStep = step
                };

                playbackWebActions.Add(webAction);
            }
        }
        
        /// <summary>
        /// Each row is linked to the step and added to the list before its own tags are read, so a
        /// failure partway leaves a partly filled row in the list. Both scroll positions default to
        /// 0.
        /// </summary>
        private static void parseListPrcoessing(TestStep step, XmlNodeList listProcessingNodes, List<TestListProcessingRow> listProcessings)
        {
            foreach (XmlNode currXmlNode in listProcessingNodes)
            {
                XmlElement listProcessingElement = (XmlElement)currXmlNode;
                TestListProcessingRow listProcessing = new TestListProcessingRow();
                listProcessing.TestStep = step;                
                listProcessings.Add(listProcessing);

                parseComponent(listProcessingElement, listProcessing);

                listProcessing.VerticalScrollPosition = readIntValue(listProcessingElement, "scroll_position", 0);
                listProcessing.HorizontalScrollPosition = readIntValue(listProcessingElement, "horizontal_scroll_position", 0);
                // Fields come from every field descendant of the row, in document order.
                foreach (XmlNode fieldNode in listProcessingElement.GetElementsByTagName("field"))
                {
                    TestListProcessingField field = parseListProcessingField(step, fieldNode);
                    listProcessing.Fields.Add(field);
                }
            }
        }

        /// <summary>
        /// Uses the same add-first order as list processing rows; open defaults to false.
        /// </summary>
        private static void parseToggleButtons(TestStepScreenData screenData, XmlNodeList toggleButtonNodes) {
            foreach (XmlNode currXmlNode in toggleButtonNodes) {
                XmlElement toggleButtonElement = (XmlElement) currXmlNode;
                TestToggleButtonField toggleButtonField = new TestToggleButtonField();
                screenData.ToggleButtons.Add(toggleButtonField);

                parseComponent(toggleButtonElement, toggleButtonField);
                toggleButtonField.Open = readBoolValue(toggleButtonElement, "open", false);
            }
        }

        /// <summary>
        /// Value is null when the field has no value tag.
        /// </summary>
        private static TestListProcessingField parseListProcessingField(TestStep step, XmlNode fieldNode)
        {
            XmlElement fieldElement = (XmlElement)fieldNode;
            TestListProcessingField field = new TestListProcessingField();
            field.TestStep = step;
            parseComponent(fieldElement, field);

            field.Value = readValue(fieldElement, "value");
            return field;
        }

        private static TestTextEdit parseTextEdit(XmlNode textEditNode)
        {
            XmlElement textEditElement = (XmlElement)textEditNode;
            TestTextEdit textEdit = new TestTextEdit();
            
            parseComponent(textEditElement, textEdit);
            textEdit.Value = readValue(textEditElement, "value");
            return textEdit;
        }
        
        /// <summary>
        /// Chooses the operation type by what the element holds, in this order: a field element
        /// gives a field operation, else any item_position gives a menu operation, else a non-empty
        /// selected_tab_name gives a tab operation, else a plain operation. For example an element
        /// with both a field and item_position 2 becomes a field operation, and the positions are
        /// ignored.
        /// </summary>
        private static TestStepOperation parseNormalOperation(XmlNode operationNode)
        {
            XmlElement operationElement = (XmlElement)operationNode;
            
            TestStepOperation operation = null;
            XmlNodeList fieldNodes = operationElement.GetElementsByTagName("field");
            List<int> itemPositions = new List<int>();
            // item_position values are parsed before the choice, so a non-integer one throws even
            // when a field wins.
            readIntegersToList(operationElement, "item_position", itemPositions);
            String selectedTabName = readValue(operationElement, "selected_tab_name");

            if (fieldNodes.Count > 0)
            {
                // Only the first field element is used.
                operation = new TestStepFieldOperation();
                ((TestStepFieldOperation) operation).Field = parseField(fieldNodes.Item(0));

            } else if (itemPositions.Count > 0) {
                operation = new TestStepMenuOperation();
                ((TestStepMenuOperation) operation).ItemPositions.AddRange(itemPositions);

                // Descriptions and ids are appended as found, independently of how many positions
                // were read.
                List<string> itemDescriptions = new List<string>();
                readStringsToList(operationElement, "item_desc", itemDescriptions);
                ((TestStepMenuOperation) operation).ItemDescriptions.AddRange(itemDescriptions);

                List<string> itemIds = new List<string>();
                readStringsToList(operationElement, "item_id", itemIds);
                ((TestStepMenuOperation) operation).ItemIds.AddRange(itemIds);

            } else if (!String.IsNullOrEmpty(selectedTabName)) {
                operation = new SelectTabOperation();
                ((SelectTabOperation) operation).SelectedTabeName = selectedTabName;
                
            } else {
                operation = new TestStepOperation();
            }
           
            operation.OkCode = readValue(operationElement, "ok_code"); 

            // These flags are set only when their tag has text; otherwise the operation keeps its
            // initial value.
            String isNewTransaction = readValue(operationElement, "is_new_transaction");
            if (!String.IsNullOrEmpty(isNewTransaction)) {
                operation.IsNewTransaction = Boolean.Parse(isNewTransaction);
            }

            String isTableFieldWithCursor = readValue(operationElement, "button_is_table_field_with_cursor");
            if (!String.IsNullOrEmpty(isTableFieldWithCursor)) {
                operation.ButtonIsTableFieldWithCursor = Boolean.Parse(isTableFieldWithCursor);
            }
            
            return operation;
        }

        /// <summary>
        /// Chooses the subclass from operation_type, compared case-insensitively under the current
        /// culture: GRID_VIEW, TREE, TOOLBAR, or the base type for anything else, including a
        /// missing tag.
        /// </summary>
        private static TestStepGuiOperation parseGuiOperation(XmlNode operationNode)
        {
            XmlElement operationElement = (XmlElement)operationNode;
            TestStepGuiOperation operation;

            String operationType = readValue(operationElement, "operation_type");
            if (String.Equals("GRID_VIEW", operationType, StringComparison.CurrentCultureIgnoreCase))
            {
                operation = new TestStepGuiGridOperation();
            }
            else if (String.Equals("TREE", operationType, StringComparison.CurrentCultureIgnoreCase))
            {
                operation = new TestStepGuiTreeOperation();
            }
            else if (String.Equals("TOOLBAR", operationType, StringComparison.CurrentCultureIgnoreCase))
            {
                operation = new TestStepGuiToolbarOperation();
            }
            else {
                operation = new TestStepGuiOperation();
            }

            operation.ComponentId = readValue(operationElement, "component_id");

            // Commands keep document order.
            foreach (XmlNode commandNode in operationElement.GetElementsByTagName("command"))
            {
                TestStepGuiCommand command = parseGuiCommand(commandNode);
                operation.Commands.Add(command);
            }

            // Grid operations take a column name and a long row index that defaults to -1.
            if (operation is TestStepGuiGridOperation)
            {
                ((TestStepGuiGridOperation)operation).ColName = readValue(operationElement, "grid_view_col_name");
                ((TestStepGuiGridOperation)operation).RowIndex = readLongValue(operationElement, "grid_view_row_index", -1);
            }
            else if (operation is TestStepGuiTreeOperation)
            {
                // TreeNodeItemKey is read only when a tree_node exists, and the node is parsed
                // like any tree node.
                XmlNodeList nodeItems = operationElement.GetElementsByTagName("tree_node");
                if (nodeItems.Count > 0)
                {
                    ((TestStepGuiTreeOperation) operation).Node = parseTreeNode(nodeItems[0]);
                    ((TestStepGuiTreeOperation) operation).TreeNodeItemKey = readValue(operationElement, "tree_node_item_key");
                }
            }
            else if (operation is TestStepGuiToolbarOperation)
            {
                ((TestStepGuiToolbarOperation)operation).MenuItemPath = readValue(operationElement, "context_menu_item_path");
            }
            return operation;
        }

        /// <summary>
        /// Each param descendant becomes one entry in Parameters, in document order.
        /// </summary>
        private static TestStepGuiCommand parseGuiCommand(XmlNode commandNode)
        {
            XmlElement commandElement = (XmlElement)commandNode;
            TestStepGuiCommand command = new TestStepGuiCommand();

            command.Method = readValue(commandElement, "method");
            readStringsToList(commandElement, "param", command.Parameters);
            return command;
        }

        private static TestMessage parseMessage(XmlNode msgNode)
        {
            XmlElement msgElement = (XmlElement)msgNode;
            TestMessage message = new TestMessage();
            message.Id = readValue(msgElement, "msg_id");
            message.Number = readValue(msgElement, "msg_number");
            String msgTypeStr = readValue(msgElement, "msg_type");
            // The type text goes through DataUtils.getMessageType, while id, number and text stay
            // raw strings.
            message.Type = DataUtils.getMessageType(msgTypeStr);
            message.Text = readValue(msgElement, "msg_text");

            XmlNodeList correlationParamElements = msgElement.GetElementsByTagName("correlation_param");
            if (correlationParamElements != null)
            {
                foreach (XmlNode msgParamNode in correlationParamElements)
                {
                    // Each correlation parameter links back to its message.
                    TestMessageParam msgParam = parseMessageParam(msgParamNode);
                    msgParam.Message = message;
                    message.CorrelationParams.Add(msgParam);
                }
            }
            return message;
        }

        private static TestMessageParam parseMessageParam(XmlNode msgParamNode)
        {
            XmlElement msgParamElement = (XmlElement)msgParamNode;
            TestMessageParam msgParam = new TestMessageParam();
            msgParam.CorrelationKey = readValue(msgParamElement, "correlation_key");
            msgParam.CorrelationFieldDesc = readValue(msgParamElement, "correlation_field_desc");
            // correlated_param_index defaults to -1 when missing.
            msgParam.CorrelatedParam = readIntValue(msgParamElement, "correlated_param_index", -1);
            msgParam.CorrelationOriginalValue = readValue(msgParamElement, "correlation_original_value");
            msgParam.IsCorrelationFromOutput = readBoolValue(msgParamElement, "is_correlation_from_output", false);
            return msgParam;
        }

        /// <summary>
        /// Core reader: GetElementsByTagName searches all descendants at any depth, and the first
        /// match in document order wins. Returns null when nothing matches, otherwise InnerText,
        /// which joins the text of the element and all its descendants; an empty element gives ""
        /// rather than null.
        /// </summary>
        private static String readValue(XmlElement elem, String tagName)
        {
            XmlNodeList nodeList = elem.GetElementsByTagName(tagName);
            String value = null;
            if (nodeList != null && nodeList.Count > 0)
            {
                value = nodeList[0].InnerText;
            }
            return value;
        }

        /// <summary>
        /// Returns null when the tag is missing; otherwise decodes its text as base64.
        /// </summary>
        private static byte[] ReadByteArrayValue(XmlElement elem, String tagName) 
        {
            XmlNodeList nodeList = elem.GetElementsByTagName(tagName);
            byte[] value = null;
            if (nodeList.Count > 0) 
            {
                value = Convert.FromBase64String(nodeList[0].InnerText);
            }
            return value;
        }
           
        /// <summary>
        /// Parses the first matching element's text as a member of T, ignoring case; a missing tag
        /// or text that Enum.Parse rejects gives new T(), the zero value. T must be an enum, else
        /// ArgumentException is thrown at once.
        /// </summary>
        private static T ReadEnumValue<T>(XmlElement elem, String tagName) where T : struct, IConvertible {
            if (!typeof(T).IsEnum) 
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            T value = new T(); 
            XmlNodeList nodeList = elem.GetElementsByTagName(tagName);
            if (nodeList.Count > 0) 
            {
                String str = nodeList[0].InnerText;
                try 
                {
                    value = (T) Enum.Parse(typeof(T), str, true);
                } 
                catch (Exception)
                {
                    value = new T();
                }
            }
            return value;
        }

        /// <summary>
        /// Missing or empty text gives defaultValue; otherwise Boolean.Parse accepts only "true" or
        /// "false", in any case and with surrounding white space, and throws FormatException for
        /// anything else, "1" included.
        /// </summary>
        private static bool readBoolValue(XmlElement elem, String tagName, bool defaultValue)
        {
            String valueStr = readValue(elem, tagName);
            bool value = defaultValue;
            if (!String.IsNullOrEmpty(valueStr)) {
                value = Boolean.Parse(valueStr);
            }
            return value;
        }

        /// <summary>
        /// Missing or empty text gives defaultValue; otherwise Int32.Parse throws FormatException
        /// for non-numeric text and OverflowException beyond the int range.
        /// </summary>
        private static int readIntValue(XmlElement elem, String tagName, int defaultValue)
        {
            String valueStr = readValue(elem, tagName);
            int value = defaultValue;
            if (!String.IsNullOrEmpty(valueStr)) {
                value = Int32.Parse(valueStr);
            }
            return value;
        }

        /// <summary>
        /// Unlike readIntValue this never throws: missing, empty, non-numeric or out-of-range text
        /// all give null.
        /// </summary>
        private static int? readNullableIntValue(XmlElement elem, String tagName)
        {
            String valueStr = readValue(elem, tagName);
            int? value = null;
            if (!String.IsNullOrEmpty(valueStr))
            {
                value = ToNullableInt(valueStr);
            }
            return value;
        }

        /// <summary>
        /// Int32.TryParse returns false for "abc" or "3000000000", giving null, and "42" gives 42.
        /// </summary>
        private static int? ToNullableInt(string s)
        {
            int i;
            if (Int32.TryParse(s, out i))
            {
                return i;
            }
            return null;
        }

        /// <summary>
        /// Long counterpart of readIntValue, with the same default and exception rules over the
        /// Int64 range.
        /// </summary>
        private static long readLongValue(XmlElement elem, String tagName, long defaultValue)
        {
            String valueStr = readValue(elem, tagName);
            long value = defaultValue;
            if (!String.IsNullOrEmpty(valueStr)) {
                value = Int64.Parse(valueStr);
            }
            return value;
        }
            
        /// <summary>
        /// Appends to listToFill without clearing it, one entry per matching descendant in document
        /// order; an empty element adds "".
        /// </summary>
        private static void readStringsToList(XmlElement elem, String tagName, List<String> listToFill)
        {
            XmlNodeList nodeList = elem.GetElementsByTagName(tagName);
            if (nodeList != null && nodeList.Count > 0) {
                foreach (XmlNode listNode in nodeList) {                    
                    String text = listNode.InnerText;
                    listToFill.Add(text);
                }
            }
        }
        
        /// <summary>
        /// A non-integer entry throws after the earlier entries were already added.
        /// </summary>
        private static void readIntegersToList(XmlElement elem, String tagName, List<int> listToFill)
        {
            XmlNodeList nodeList = elem.GetElementsByTagName(tagName);
            if (nodeList != null && nodeList.Count > 0) {
                foreach (XmlNode listNode in nodeList) {                    
                    int item = int.Parse(listNode.InnerText);
                    listToFill.Add(item);
                }
            }
        }
        
        /// <summary>
        /// Long counterpart of readIntegersToList, with the same append and throw behaviour.
        /// </summary>
        private static void readLongsToList(XmlElement elem, String tagName, List<long> listToFill)
        {
            XmlNodeList nodeList = elem.GetElementsByTagName(tagName);
            if (nodeList != null && nodeList.Count > 0) {
                foreach (XmlNode listNode in nodeList) {
                    long item = long.Parse(listNode.InnerText);
                    listToFill.Add(item);
                }
            }
        }

        /// <summary>
        /// Joins entries as key=value separated by '|', in the dictionary's enumeration order. For
        /// {"a": "1", "b": "2"} the loop builds "a=1|b=2|", and the trailing separator is then
        /// removed to give "a=1|b=2". A null or empty map gives "".
        /// </summary>
        public static String encdoeCorrelationValues(Dictionary<String, String> correlationsMap) {                
            StringBuilder sb = new StringBuilder();

            if (correlationsMap != null) {
                foreach (KeyValuePair<String, String> entry in correlationsMap) {
                    sb.Append(entry.Key).Append("=").Append(entry.Value);
                    sb.Append(CORRELATION_SEP);
                }
                if (sb.Length > 0) 
                {
                    sb.Remove(sb.Length - 1, 1);
                }            
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reverses encdoeCorrelationValues into correlationsMap, so "a=1|b=2" adds a→1 and b→2;
        /// null or empty input adds nothing.
        /// </summary>
        private static void decodeCorrelationValues(Dictionary<String, String> correlationsMap, String valuesStr)
        {
            logger.Debug("Decode correlation values: " + valuesStr);

            if (!String.IsNullOrEmpty(valuesStr) && correlationsMap != null)
            {
                string[] valuesList = valuesStr.Split(CORRELATION_SEP);                

                logger.Debug(valuesList.Length + " correlation values exists in test execution");
                foreach (string correlationStr in valuesList)
                {
                    String[] correlationNameValue = correlationStr.Split('=');
                    // An entry with no '=' or more than one, such as "a=1=2", does not split into
                    // exactly two parts and is skipped, as is the empty piece left by a stray '|'.
                    // A key seen twice makes Add throw ArgumentException.
                    if (correlationNameValue.Length == 2)
                    {
                        correlationsMap.Add(correlationNameValue[0], correlationNameValue[1]);
                    }                       
                }                
            }           
        }

        /// <summary>
        /// Only the first screenshot_data element is read. When it has a file_name, that single
        /// name becomes the activity screenshot and the expected one is left untouched; otherwise
        /// activity_file_name and expected_file_name are read separately. group_id is read in both
        /// cases.
        /// </summary>
        private static void parseScreenshotData(TestStep step, XmlElement stepElement) {
            XmlNodeList children = stepElement.GetElementsByTagName("screenshot_data");
            if (children.Count > 0) {
                var screenshotFileName = readValue((XmlElement)children[0], "file_name");
                if (screenshotFileName != null)
                {
                    step.ScreenshotData.ActivityScreenshotFileName = screenshotFileName;
                }
                else
                {
                    step.ScreenshotData.ActivityScreenshotFileName = readValue((XmlElement)children[0], "activity_file_name");
                    step.ScreenshotData.ExpectedScreenshotFileName = readValue((XmlElement)children[0], "expected_file_name");
                }
                step.ScreenshotData.GroupId = readValue((XmlElement)children[0], "group_id");
            }
        }
    }

}
