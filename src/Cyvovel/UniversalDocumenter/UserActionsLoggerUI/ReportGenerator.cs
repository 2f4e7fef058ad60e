/*
 * Turns recorded action groups into a report model, marked screenshots, an XML file and an HTML
 * carousel page. GenerateModel maps each group to a numbered Step, starting a new
 * ApplicationRecording when the process name changes, and stores a DrawInformation for each action
 * in a dictionary keyed by the action object. BuildMarkedImages then pairs drag steps with
 * following drop steps through the static dragToDropMap, draws each step's marks onto its base
 * screenshot and saves the results; only after that is the model written to ud.xml. GenerateHtml
 * relies on image names filled in by that pass, so it must receive the session returned by
 * GenerateModelXML.
 */
using HtmlAgilityPack;
using WeltaRa.Utils;
using WeltaRa.Utils.Image;
using Cyvovel.Model;
using Cyvovel.UniversalDocumenter.Common;
using Cyvovel.UniversalDocumenter.UALogger;
using Cyvovel.UniversalDocumenter.UserActionsLoggerUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using ActionLocation = Cyvovel.Model.ActionLocation;
using System.Threading;
using NLog;

namespace Cyvovel.UniversalDocumenter.UserActionsLoggerUI
{
  /// <summary>
  /// actionDrawInformation belongs to one instance, while dragToDropMap is static and keeps its
  /// entries across instances, keyed by step index.
  /// </summary>
  public class ReportGenerator
  {
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Relative path, so the template is looked up from the process working directory.
    /// </summary>
    private const string RESOURCE_TemplatePage = "Resources\\TemplatePage.html";

    private String _resultsFolder;
    private String _outputXMLFolder;
    private List<UserActionsGroup> _actionsGroups;
    private UniversalDrawInformationConverter drawInformationConverter;
    /// <summary>
    /// Filled in GenerateModel and read again when images and step text are built, so lookups only
    /// succeed with the very action objects stored in the model.
    /// </summary>
    private Dictionary<AbstractAction, DrawInformation> actionDrawInformation;

    //step to drag and drop locations. Needed for multy processes for matching between drag and drop actions
    public static Dictionary<int, KeyValuePair<MouseAction, ActionLocation>> dragToDropMap = new Dictionary<int, KeyValuePair<MouseAction, ActionLocation>>();

    public ReportGenerator(string resultsFolder, String outputXMLFolder, List<UserActionsGroup> actionsGroups)
    {
      logger.Debug($"C'tor resultsFolder={resultsFolder} outputXMLFolder={outputXMLFolder}");
      this._actionsGroups = actionsGroups;
      this._resultsFolder = resultsFolder;
      this._outputXMLFolder = outputXMLFolder;
      this.drawInformationConverter = new UniversalDrawInformationConverter();
      this.actionDrawInformation = new Dictionary<AbstractAction, DrawInformation>();
    }

    /// <summary>
    /// Builds the model, marked images and XML without producing the HTML page.
    /// </summary>
    public static void GenerateModelXML(string resultsFolder, String outputXMLFolder, List<UserActionsGroup> actionGroups)
    {
      var repGen = new ReportGenerator(resultsFolder, outputXMLFolder, actionGroups);
      repGen.GenerateModelXML();
    }

    /// <summary>
    /// Runs the full pipeline in the required order: model, images and XML first, then HTML from
    /// the returned session.
    /// </summary>
    public static void GenerateHtml(string resultsFolder, String outputXMLFolder, List<UserActionsGroup> actionGroups)
    {
      var repGen = new ReportGenerator(resultsFolder, outputXMLFolder, actionGroups);
      RecordingSession session = repGen.GenerateModelXML();
      repGen.GenerateHtml(session);
    }

    /// <summary>
    /// Images are built before serializing so that the ActivityImageName and ExpectedImageName
    /// values set by BuildAndSaveMarkedImages end up in ud.xml; an existing ud.xml is overwritten
    /// because append is false.
    /// </summary>
    public RecordingSession GenerateModelXML()
    {
      logger.Debug("Start GenerateModelXML() output xml file path = " + _outputXMLFolder + "/ud.xml");
      RecordingSession recordingSession = GenerateModel(this._actionsGroups);
      BuildMarkedImages(recordingSession);
      using (TextWriter tw = new StreamWriter(_outputXMLFolder + "/ud.xml", false))
      {
        var serializer = new XmlSerializer(typeof(RecordingSession));
        serializer.Serialize(tw, recordingSession);
      }
      logger.Info("End GenerateModelXML()");

      return recordingSession;
    }

    public void GenerateHtml(RecordingSession recordingSession)
    {
      logger.Debug("Start GenerateHtml() output html file path = " + _outputXMLFolder + "/results.html");
      var document = new HtmlAgilityPack.HtmlDocument();
      document.Load(RESOURCE_TemplatePage);

      // Get page elements
      var carouselItems = document.GetElementbyId("carouselItems");

      // Create items HTML
      var itemsHtml = new StringBuilder();
      // Steps are emitted application by application in list order, which matches their global
      // numbering because GenerateModel assigns indexes in the same sequence.
      foreach (ApplicationRecording appRecording in recordingSession.ApplicationsRecordings)
      {
        foreach (Step step in appRecording.Steps)
        {
          itemsHtml.AppendLine(GetStepHtml(step, appRecording.AppName));
        }
      }
      // Replaces the template's placeholder contents with one carousel item per step.
      carouselItems.InnerHtml = itemsHtml.ToString();

      // Save page

      string outputPagePath = Path.Combine(_outputXMLFolder, "results.html");
      document.Save(outputPagePath, Encoding.UTF8);
      // CSS, image and script folders are copied next to the page so its relative references
      // resolve.
      CopyResources(_outputXMLFolder);
      // Opens the saved page with the handler registered for .html files.
      Process.Start(outputPagePath);
      logger.Info("End GenerateHtml()");
    }

    /// <summary>
    /// One step per group, numbered from 1 across the whole session rather than per application.
    /// </summary>
    private RecordingSession GenerateModel(List<UserActionsGroup> groups)
    {
      logger.Debug("Start GenerateModel()");
      RecordingSession recordingSession = new RecordingSession();
      ApplicationRecording currentAppRecording = null;
      string currentAppProcessName = null;
      int stepIndex = 1;
      foreach (UserActionsGroup group in groups)
      {
        // Reads the first action's window details, so an empty group or an action with a null
        // WindowInfo throws here.
        string processName = group.UserActions[0].WindowInfo.WindowProcessName;
        string windowTitle = group.UserActions[0].WindowInfo.WindowName;
        string windowDescription = group.UserActions[0].WindowInfo.WindowProcessDescription;
        // Consecutive groups from one process share a recording, but returning to a process starts
        // another, so processes A, B, A give three recordings. A null process name starts a new
        // recording for every such group.
        if (processName == null || !processName.Equals(currentAppProcessName))
        {
          currentAppRecording = new ApplicationRecording();
          currentAppRecording.AppName = processName;
          // The current thread's short date pattern is stored with the recording.
          currentAppRecording.LocaleDateFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
          // Falls back to the window title when the process description is null or empty.
          currentAppRecording.AppDescription = string.IsNullOrEmpty(windowDescription) ? windowTitle : windowDescription;
          currentAppProcessName = currentAppRecording.AppName;
          recordingSession.ApplicationsRecordings.Add(currentAppRecording);
        }
        Step step = new Step();
        step.StartStepReason = group.StartStepReason;
        // The activity screenshot is the after image of the group's last action, and the expected
        // one is the next group's before image, both reduced to file names. ExpectedImageName is
        // replaced later if a marked copy is saved.
        step.ActivityBaseImageName = Path.GetFileName(group.ImageAfter);
        step.ExpectedBaseImageName = Path.GetFileName(group.NextGroupImageBefore);
        step.ExpectedImageName = step.ExpectedBaseImageName;
        foreach (AbstractUserAction userAction in group.UserActions)
        {
          if (userAction is MouseUserAction)
          {
            MouseAction action = ConvertToMouseAction((MouseUserAction)userAction);
            step.Actions.Add(action);
            // Set after Add, so indexes are 1-based within the step: the first action gets 1.
            action.ActionIndex = step.Actions.Count;
            DrawInformation drawInformation = drawInformationConverter.ConvertToDrawInformation(action, stepIndex);
            // Dictionary.Add throws on a duplicate key, so each action object may be registered
            // only once.
            actionDrawInformation.Add(action, drawInformation);
          }
          else if (userAction is MultipleKeysUserAction)
          {
            TypeTextAction textAction = new TypeTextAction();
            textAction.Text = ((MultipleKeysUserAction)userAction).Value;
            // Location stays null when X or Y still holds the int.MinValue marker.
            textAction.Location = CreateActionLocation(userAction.X, userAction.Y);
            textAction.Timestamp = userAction.TimeStamp;
            step.Actions.Add(textAction);
            textAction.ActionIndex = step.Actions.Count;
            textAction.WindowTitle = userAction.WindowInfo.WindowTitle;
            DrawInformation drawInformation = drawInformationConverter.ConvertToDrawInformation(textAction);
            actionDrawInformation.Add(textAction, drawInformation);
          }
          else if (userAction is SingleKeyUserAction)
          {
            KeyPressedAction keyAction = new KeyPressedAction();
            // The key's text value, not its Keys code, becomes the model KeyCode.
            keyAction.KeyCode = ((SingleKeyUserAction)userAction).Value;
            keyAction.Location = CreateActionLocation(userAction.X, userAction.Y);
            keyAction.Timestamp = userAction.TimeStamp;
            // The Keys code only decides whether the key is flagged as special for the image
            // markers.
            keyAction.SpecialKey = KeyboardUtils.IsImageMarkersSpecialKeys(((SingleKeyUserAction)userAction).KeyCode);
            step.Actions.Add(keyAction);
            keyAction.ActionIndex = step.Actions.Count;
            keyAction.WindowTitle = userAction.WindowInfo.WindowTitle;
            DrawInformation drawInformation = drawInformationConverter.ConvertToDrawInformation(keyAction);
            actionDrawInformation.Add(keyAction, drawInformation);
          }
          else if (userAction is DragAndDropUserAction)
          {
            DragAndDropUserAction dragAndDropUserAction = (DragAndDropUserAction)userAction;
            DragAndDropAction action = new DragAndDropAction();
            action.DragAction = ConvertToMouseAction(dragAndDropUserAction.dragUserAction);
            action.DropAction = ConvertToMouseAction(dragAndDropUserAction.dropUserAction);
            // Position, time and window of the combined action are taken from the converted drag
            // half, as in DragAndDropUserAction.
            action.Location = action.DragAction.Location;
            action.Timestamp = action.DragAction.Timestamp;
            action.MouseActionType = MouseActionTypeEnum.DragAndDrop;
            action.WindowTitle = action.DragAction.WindowTitle;
            step.Actions.Add(action);
            action.ActionIndex = step.Actions.Count;
            DrawInformation dragDrawInformation;
            actionDrawInformation.TryGetValue(action.DragAction, out dragDrawInformation);
            // The drag and drop locations are copied into the new DrawInformation from the two
            // converted halves.
            DrawInformation drawInformation = drawInformationConverter.ConvertToDrawInformation(action, dragDrawInformation);
            actionDrawInformation.Add(action, drawInformation);
          }
          else
          {
            // Any other action subclass aborts the whole model build.
            throw new NotImplementedException(userAction.GetType().FullName);
          }
        }
        // Indexes are global, so dragToDropMap keys and image file names stay distinct across
        // applications within a session.
        step.StepIndex = stepIndex;
        // Never null here: for the first group currentAppProcessName is null, so the condition
        // above is true and a recording is created.
        currentAppRecording.Steps.Add(step);
        stepIndex++;
      }
      logger.Info("End GenerateModel()");
      return recordingSession;
    }

    private MouseAction ConvertToMouseAction(MouseUserAction mouseUserAction)
    {
      MouseAction action = new MouseAction();
      action.MouseActionType = mouseUserAction.EMouseUserActionType;
      action.Location = CreateActionLocation(mouseUserAction.X, mouseUserAction.Y);
      action.Timestamp = mouseUserAction.TimeStamp;
      // Only the window title is carried over, and WindowInfo must be non-null.
      action.WindowTitle = mouseUserAction.WindowInfo.WindowTitle;
      return action;
    }

    /// <summary>
    /// Example: (10, 20) gives a location with those coordinates, while (int.MinValue, 20) gives
    /// null because int.MinValue is the unset marker from AbstractUserAction.
    /// </summary>
    private ActionLocation CreateActionLocation(int x, int y)
    {
      if (x > int.MinValue && y > int.MinValue)
      {
        return new ActionLocation
        {
          X = x,
          Y = y
        };
      }
      return null;
    }

    /// <summary>
    /// Pairing uses only the last action of each step (a Drag) and the first action of the next
    /// step (a Drop); a drag and drop inside a single step is not paired here.
    /// </summary>
    private void BuildMarkedImages(RecordingSession recordingSession)
    {
      logger.Debug("Start BuildMarkedImages()");

      //step to drag and drop locations. Needed for multy processes for matching between drag and drop actions
      foreach (ApplicationRecording applicationRecording in recordingSession.ApplicationsRecordings)
      {
        foreach (Step currStep in applicationRecording.Steps)
        {
          if (currStep.Actions.Count > 0)
          {
            // A step that ends with Drag is registered with its drag action and no drop location
            // yet.
            AbstractAction lastAction = currStep.Actions[currStep.Actions.Count - 1];
            if (lastAction is MouseAction)
            {
              MouseAction action = (MouseAction)lastAction;
              if (action.MouseActionType == MouseActionTypeEnum.Drag)
              {
                var dragToDropPair = new KeyValuePair<MouseAction, ActionLocation>(action, null);
                dragToDropMap[currStep.StepIndex] = dragToDropPair;
              }
            }
            // Example: step 4 ends with Drag at (100,50) and step 5 starts with Drop at (300,80);
            // entry 4 becomes (drag, (300,80)) and entry 5 becomes (drop, (100,50)), so each step
            // holds the location of the other end.
            AbstractAction firstAction = currStep.Actions[0];
            if (firstAction is MouseAction)
            {
              MouseAction action = (MouseAction)firstAction;
              if (action.MouseActionType == MouseActionTypeEnum.Drop)
              {
                ActionLocation dragUpLocation = action.Location;
                KeyValuePair<MouseAction, ActionLocation> dragDownPair;
                // The previous index may belong to another application, since step indexes are
                // global.
                if (dragToDropMap.TryGetValue(currStep.StepIndex - 1, out dragDownPair))
                {
                  MouseAction dragDownAction = dragDownPair.Key;
                  var windowDragAndDropPair = new KeyValuePair<MouseAction, ActionLocation>(dragDownAction, dragUpLocation);
                  dragToDropMap[currStep.StepIndex - 1] = windowDragAndDropPair; //D
                  ActionLocation windowDragLocation = dragDownAction.Location;
                  var propdragAndDropPair = new KeyValuePair<MouseAction, ActionLocation>(action, windowDragLocation);
                  dragToDropMap[currStep.StepIndex] = propdragAndDropPair; //P
                }
              }
            }
          }
        }
      }
      // Runs after every application's pairing loop, so a DRAG step that ends one application is
      // drawn with the drop location paired in the next application's pass.
      foreach (ApplicationRecording applicationRecording in recordingSession.ApplicationsRecordings)
      {
        foreach (Step currStep in applicationRecording.Steps)
        {
          // Draws and saves the marks for every step, including steps with no actions.
          BuildAndSaveMarkedImages(currStep);
        }
      }
      logger.Info("End BuildMarkedImages()");
    }

    /// <summary>
    /// Writes the marked activity image and, when a next screenshot exists, a faded expected image,
    /// then records both file names on the step.
    /// </summary>
    private void BuildAndSaveMarkedImages(Step step)
    {
      logger.Trace("Start BuildAndSaveMarkedImages()");
      // A new generator with a default configuration is made for each step.
      MarkedImageGenerator imageGenerator = new MarkedImageGenerator(new MarkedImageConfiguration());
      string baseImageFileName = GetBaseImageFilePath(step.ActivityBaseImageName);
      // Also writes the paired drag or drop location into the step's DRAG and DROP draw records
      // before they are drawn.
      List<DrawInformation> drawInfos = GetDrawInformationsAndUpdateLocations(step);
      Bitmap imageResult = imageGenerator.BuildMarkedImage(baseImageFileName, drawInfos);

      // Processed image
      var resultImageFileName = GetMarkedImageFilePath("UD_" + step.StepIndex.ToString() + "_A." + Configuration.IMAGE_FILE_EXTENSION);
      // Step 3, for example, is saved as UD_3_A with the configured extension in the results
      // folder.
      SaveResultImageToFile(imageResult, resultImageFileName);

      // Expected image
      if (step.ExpectedBaseImageName != null)
      {
        // Only runs when a next-group screenshot exists; that screenshot is re-saved as UD_n_E
        // with the configured transparency, and ExpectedImageName then names the copy instead of
        // the original.
        Bitmap expextedImageOriginal = new Bitmap(GetBaseImageFilePath(step.ExpectedBaseImageName));
        var expectedImageFileName = GetMarkedImageFilePath("UD_" + step.StepIndex.ToString() + "_E." + Configuration.IMAGE_FILE_EXTENSION);
        SaveResultImageToFile(ImageHelper.ChangeOpacity(expextedImageOriginal, expextedImageOriginal.Width, expextedImageOriginal.Height, Configuration.IMAGE_TRANSPERANCY), expectedImageFileName);
        step.ExpectedImageName = Path.GetFileName(expectedImageFileName);
      }

      // Set last, so GetStepHtml and the XML see the marked image name rather than a null value.
      step.ActivityImageName = Path.GetFileName(resultImageFileName);
      logger.Trace("End BuildAndSaveMarkedImages()");
    }

    /// <summary>
    /// Actions without a DrawInformation are skipped. When the step has no dragToDropMap entry,
    /// TryGetValue leaves the default pair whose Value is null, so DRAG and DROP records get a null
    /// location. The records are the ones stored in actionDrawInformation, so they are changed in
    /// place.
    /// </summary>
    private List<DrawInformation> GetDrawInformationsAndUpdateLocations(Step step)
    {
      List<DrawInformation> drawInfos = new List<DrawInformation>();
      foreach (AbstractAction action in step.Actions)
      {
        DrawInformation drawInformation;
        actionDrawInformation.TryGetValue(action, out drawInformation);
        if (drawInformation != null)
        {
          KeyValuePair<MouseAction, ActionLocation> dragAndPropLocation;
          dragToDropMap.TryGetValue(step.StepIndex, out dragAndPropLocation);
          // The same paired location is applied to every action in the step;
          // UpdateLocationForDragAndDrop changes only DRAG and DROP records.
          drawInformationConverter.UpdateLocationForDragAndDrop(drawInformation, dragAndPropLocation.Value);
          drawInfos.Add(drawInformation);
        }
      }
      return drawInfos;
    }

    private string GetMarkedImageFilePath(string fileName)
    {
      // Joined with the platform separator (the report was Windows-only with a fixed backslash).
      return Path.Combine(_resultsFolder, fileName);
    }
    private string GetBaseImageFilePath(string fileName)
    {
      // Base screenshots are read from UserActionsLogger.LoadFolder, while marked images go to the
      // results folder.
      return Path.Combine(UserActionsLogger.LoadFolder, fileName);
    }

    /// <summary>
    /// Source folders are relative to the working directory, like the template page.
    /// </summary>
    private static void CopyResources(string destDirName)
    {
      // Copy static resources
      // Copy CSS
      FileSystemUtils.DirectoryCopy("Resources\\css", Path.Combine(destDirName, "css"), false, false);
      // Copy images
      FileSystemUtils.DirectoryCopy("Resources\\img", Path.Combine(destDirName, "img"), false, false);
      // Copy JS
      FileSystemUtils.DirectoryCopy("Resources\\js", Path.Combine(destDirName, "js"), false, false);
    }

    /// <summary>
    /// Step 1 gets the "active" class so the carousel opens on it. Image sources are full paths in
    /// the results folder, and the second source is empty when the step has no expected image.
    /// </summary>
    private string GetStepHtml(Step step, String appName)
    {
      string activityImagePath = GetMarkedImageFilePath(step.ActivityImageName);
      string expectedImagePath = "";
      if (step.ExpectedImageName != null)
        expectedImagePath = GetMarkedImageFilePath(step.ExpectedImageName);
      string text = GetStepText(step, appName);
      // The step text is inserted unencoded; GetStepText encodes the application and action names
      // itself.
      return String.Format(step.StepIndex == 1 ?
@"<div class=""active item""><img src=""{0}"" alt="""">{1}</img><img src=""{2}"" alt="""">Expected</img></div>"
: @"<div class=""item""><img src=""{0}"" alt="""">{1}</img><img src=""{2}"" alt="""">EXPECTED</img></div>", activityImagePath, text, expectedImagePath);
    }

    private string GetStepText(Step step, String appName)
    {
      string body = string.Empty;

      // The application name is HTML-encoded; the step index and start reason are added as they
      // are.
      body += "<h3 style='color:blue'>Step #" + step.StepIndex + " Process Name = " + WebUtility.HtmlEncode(appName) + @"</h3>";
      body += @"<h4 style='color:blue'> [Start step reason:" + step.StartStepReason + "]</h4>";
      foreach (AbstractAction action in step.Actions)
      {
        String actionName = GetActionName(action);
        body += "<h3>" + WebUtility.HtmlEncode(actionName) + "</h3>";
      }

      return body;
    }
    /// <summary>
    /// Example: the second action of a step, a left click in a window titled "Main", gives "2.Click
    /// [WindowTitle=Main] ". Mouse types missing from the switch leave the name empty, but the
    /// index and window title are still added.
    /// </summary>
    public string GetActionName(AbstractAction action)
    {
      String actionName = string.Empty;
      if (action is KeyPressedAction)
      {
        actionName = String.Format(@"Type ""{0}""", ((KeyPressedAction)action).KeyCode);
      }
      else if (action is TypeTextAction)
      {
        actionName = String.Format(@"Type ""{0}""", ((TypeTextAction)action).Text);
      }
      else if (action is MouseAction)
      {
        MouseAction mouseAction = (MouseAction)action;

        switch (mouseAction.MouseActionType)
        {
          case MouseActionTypeEnum.LeftClick: actionName = "Click"; break;
          case MouseActionTypeEnum.LeftButtonDown: actionName = "Left Button Down"; break;
          case MouseActionTypeEnum.LeftButtonUp: actionName = "Left Button Up"; break;
          case MouseActionTypeEnum.RightButtonDown: actionName = "Right Button Down"; break;
          case MouseActionTypeEnum.RightButtonUp: actionName = "Right Button Up"; break;
          case MouseActionTypeEnum.RightClick: actionName = "Right Click"; break;
          case MouseActionTypeEnum.DoubleClick: actionName = "Double Click"; break;
          case MouseActionTypeEnum.Drag: actionName = "Drag"; break;
          case MouseActionTypeEnum.Drop: actionName = "Drop"; break;
          case MouseActionTypeEnum.RightDrag: actionName = "Right Drag"; break;
          case MouseActionTypeEnum.RightDrop: actionName = "Right Drop"; break;
          case MouseActionTypeEnum.DragAndDrop: actionName = "Drag&Drop"; break;
        }
      }

      // The index is the 1-based ActionIndex within the step, not the step number.
      string stepPlusActionIndex = string.Format("{0}.{1}", action.ActionIndex, actionName);

      DrawInformation drawInformation;
      actionDrawInformation.TryGetValue(action, out drawInformation);
      if (drawInformation != null)
      {
        // The reason text is added only when the marks for this action could not be drawn.
        if (!drawInformation.MarkedImageAvailable)
          stepPlusActionIndex = stepPlusActionIndex + " [" + drawInformation.NoMarkedImageReason + "] ";
      }

      stepPlusActionIndex = stepPlusActionIndex + " [WindowTitle=" + action.WindowTitle + "] ";

      return stepPlusActionIndex;
    }


    /// <summary>
    /// Saves through ImageHelper with the name already built by the caller.
    /// </summary>
    private static void SaveResultImageToFile(Bitmap image, string fileName)
    {
      ImageHelper.SaveImageToFile(image, fileName);
    }
  }

  /// <summary>
  /// Builds the DrawInformation records that MarkedImageGenerator draws, one overload for each
  /// model action type; it holds no state of its own.
  /// </summary>
  public class UniversalDrawInformationConverter
  {

    public DrawInformation ConvertToDrawInformation(MouseAction action, int stepIndex)
    {
      DrawInformation drawInformation = new DrawInformation();
      drawInformation.Location = action.Location;
      drawInformation.ActionIndex = action.ActionIndex;
      drawInformation.IsMouseAction = true;
      // Mouse types other than LeftClick, DoubleClick, RightClick, Drag and Drop leave Type at its
      // default value.
      switch (action.MouseActionType)
      {
        case MouseActionTypeEnum.LeftClick:
          drawInformation.Type = DrawActionType.MOUSE;
          break;
        case MouseActionTypeEnum.DoubleClick:
          drawInformation.Type = DrawActionType.DOUBLE_CLICK;
          break;
        case MouseActionTypeEnum.RightClick:
          drawInformation.Type = DrawActionType.RIGHT_CLICK;
          break;
        case MouseActionTypeEnum.Drag:
          drawInformation.Type = DrawActionType.DRAG;
          break;
        case MouseActionTypeEnum.Drop:
          drawInformation.Type = DrawActionType.DROP;
          break;
      }
      return drawInformation;
    }

    /// <summary>
    /// Keeps both ends of the drag on one wide-rectangle mark; MarkedImageAvailable is copied only
    /// when the drag half's record is passed in.
    /// </summary>
    public DrawInformation ConvertToDrawInformation(DragAndDropAction action, DrawInformation dragDrawInformation)
    {
      DrawInformation drawInformation = new DrawInformation();
      drawInformation.Location = action.Location;
      drawInformation.ActionIndex = action.ActionIndex;
      drawInformation.Type = DrawActionType.MARK_ON_POSSIBLE_WIDE_RECT;
      drawInformation.IsMouseAction = true;

      drawInformation.DragLocation = action.DragAction.Location;
      drawInformation.DropLocation = action.DropAction.Location;
      if (dragDrawInformation != null)
      {
        drawInformation.MarkedImageAvailable = dragDrawInformation.MarkedImageAvailable;
      }
      return drawInformation;
    }

    /// <summary>
    /// A single key is drawn as TEXT with its value string; the special-key flag set in
    /// GenerateModel travels with it.
    /// </summary>
    public DrawInformation ConvertToDrawInformation(KeyPressedAction action)
    {
      DrawInformation drawInformation = new DrawInformation();
      drawInformation.Location = action.Location;
      drawInformation.ActionIndex = action.ActionIndex;
      drawInformation.Type = DrawActionType.TEXT;
      drawInformation.SpecialKey = action.SpecialKey;
      drawInformation.Text = action.KeyCode;
      return drawInformation;
    }

    /// <summary>
    /// Typed text is drawn as TYPE_TEXT, carrying the full text and the action's special-key flag.
    /// </summary>
    public DrawInformation ConvertToDrawInformation(TypeTextAction action)
    {
      DrawInformation drawInformation = new DrawInformation();
      drawInformation.Location = action.Location;
      drawInformation.ActionIndex = action.ActionIndex;
      drawInformation.Type = DrawActionType.TYPE_TEXT;
      drawInformation.SpecialKey = action.SpecialKey;
      drawInformation.Text = action.Text;
      return drawInformation;
    }

    /// <summary>
    /// A DRAG record gets the paired drop location as its DragLocation and a DROP record gets the
    /// paired drag location as its DropLocation, matching how BuildMarkedImages stores each step's
    /// opposite end. A null location clears the field, and other types are left unchanged.
    /// </summary>
    public void UpdateLocationForDragAndDrop(DrawInformation drawInformation, ActionLocation location)
    {
      if (drawInformation.Type == DrawActionType.DRAG)
      {
        drawInformation.DragLocation = location;
      }
      else if (drawInformation.Type == DrawActionType.DROP)
      {
        drawInformation.DropLocation = location;
      }
    }
  }
}
