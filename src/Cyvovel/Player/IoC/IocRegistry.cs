/*
 * Fills a Microsoft dependency-injection service collection with the player's web, recorder, AI,
 * rule, plugin and SAP GUI services, then stores the finished provider in the static IocContainer
 * holder. Register has to run on the collection before the provider is built, and
 * InitServiceProvider receives that built provider afterwards, so code that is not constructed by
 * the container can still resolve services through IocContainer. Most services are singletons;
 * ProxyRequestHandler, IExcelWrapper and the Playwright playback engine are transient. Several
 * interfaces are bound through factory lambdas to one concrete singleton, so they all get the same
 * object.
 */
using System;
using System.Net.Http;
using TelraVan.WebRecorder;
using EvleVio.Localization;
using EvleVio.Rules;
using EvleVio.Rules.Reader;
using WeltaRa.ExpressionResolver.Cyvovel;
using WeltaRa.Interfaces;
using WeltaRa.Utils.CSharp;
using WeltaRa.Utils.Excel;
using WeltaRa.Utils.Http;
using WeltaRa.Utils.Task;
using Cyvovel.Player.RecorderLogic;
using Cyvovel.Player.Utils;
using Cyvovel.Player.WebSocket.Behaviors;
using CyvovelAI;
using CyvovelAI.Interfaces;
using CyvovelAI.Services;
using CyvovelAI.Utils;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Player;
using TelraVan.Player.ApplicationUserData;
using TelraVan.Player.FeatureFlags;
using TelraVan.Player.PlayableScript;
using TelraVan.Player.Settings;
using TelraVan.Rules;
using TelraVan.Rules.Reader;
using PlatformConnector;
using PlatformConnector.Chrome;
using Microsoft.Extensions.DependencyInjection;
using WeltaRa.IoC;
using PlayerLogic;
using PlayerLogic.Commands;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.DriverWizard;
using PlayerLogic.Interfaces.PlayerPlugins;
using PlayerLogic.Interfaces.Sap;
using PlayerLogic.Interfaces.Utils;
using PlayerLogic.Interfaces.WebPlayer;
using PlayerLogic.PlayerPlugins;
using PlayerLogic.Services;
using PlayerLogic.Utils;
using PlayerLogic.WebPlayer;
using PlayerLogic.WebPlayer.ChromeForTesting;
using PlayerLogic.WebPlayer.ConvertVideoSmartReport.Interfaces;
using PlayerLogic.WebPlayer.ConvertVideoSmartReport.Utils;
using PlayerLogic.WebPlayer.DriverWizard;
using PlayerLogic.WebPlayer.Playwright;
using PlayerLogic.WebPlayer.Selenium;
using PlayerLogic.WebPlayer.WebSelectors;
using Cyvovel.SapGui.PlayerLogic;
using Cyvovel.SapGui.RecorderLogic.Builders;
using Cyvovel.SapGui.Screenshot;
using Cyvovel.SapGui.SapGuiPlayer;
using Cyvovel.SapGui.UI_Connections;
using Cyvovel.SapGui.Interfaces;
using TelraVan.Player;
using PlayerLogic.Utils.FileSystem.cs;
using Cyvovel.SapGui.RecorderLogic;
using WebRecorder;
using WebRecorder.Playwright;
using WebRecorder.Rules;
using WebRecorderUtils;

namespace Cyvovel.Player.IoC
{
  public static class IocRegistry
  {
    /// <summary>
    /// Registration order does not matter for resolution, because every type and factory lambda is
    /// resolved only when first requested. For example, the Selenium integrator factories ask for
    /// ICyvovelJavascriptHelper and WebInstructionAIPlayer asks for IUserAiAccessLevel, and both of
    /// those are registered further down. A missing registration only fails when GetRequiredService
    /// runs, not here.
    /// </summary>
    public static void Register(IServiceCollection services)
    {
      services.AddSingleton<IPlayerAppContext, PlayerAppContextProxy>();
      services.AddSingleton<IPlayerSettingsProvider, PlayerSettingsProvider>();
      services.AddSingleton<IUserDataService, WeltaRa.UserData.UserDataService>();
      services.AddSingleton<IApplicationUserDataService, ApplicationUserDataService>();

      // Session log collector
      var logCollector = new PlaySessionLogCollector();
      // The collector and target are built right away rather than by the container. The target is
      // handed this exact collector, so whatever it writes reaches the same instance that
      // consumers get when they resolve IPlaySessionLogCollector.
      var logTarget = new PlaySessionLogTarget(logCollector);
      
      services.AddSingleton<IPlaySessionLogCollector>(logCollector);
      // Registered under its concrete type only. Because the container did not create this
      // pre-built instance, it will not dispose it when the provider is disposed.
      services.AddSingleton<PlaySessionLogTarget>(logTarget);

      services.AddSingleton<ICyvovelExpressionsResolver, CyvovelExpressionsResolver>();
      services.AddSingleton<IStartupUtil, StartupUtilWrapper>();
      services.AddSingleton<IRunResultGenerator, RunResultGenerator>();
      services.AddSingleton<IPlayerExternalActions, PlayerExternalActions>();
      services.AddSingleton<IInstructionExecuteManager, InstructionExecuteManager>();
      services.AddSingleton<IOperationExecuteManager, OperationExecuteManager>();
      services.AddSingleton<LocalizationHandler>();
      services.AddSingleton<ScreenshotsManager>();
      services.AddSingleton<ISeleniumWebDriverHelper, SeleniumWebDriverHelper>();
      services.AddSingleton<IDynamicWebProxy, DynamicPacProxy>();
      services.AddSingleton<ICSharpUtils, CSharpUtils>();
      // Transient means each resolution or injection gets a new ProxyRequestHandler. This holds
      // even when the consumer is a singleton.
      services.AddTransient<ProxyRequestHandler>();
      services.AddTransient<IExcelWrapper, ExcelWrapper>();

      //Web Socket Behaviors
      services.AddSingleton<WsRecordedInstructionBehavior>();
      services.AddSingleton<WsExtensionBehavior>();
      services.AddSingleton<ExtensionController>();

      //Web Recorder
      services.AddSingleton<RecorderLogic.RecorderLogic>();
      services.AddSingleton<WebRecorder.WebRecorder>();
      // These factories forward to the concrete WebRecorder singleton, so IWebRecorder,
      // IWebRecorderHandlers and WebRecorder all resolve to one object. Writing
      // AddSingleton<IWebRecorder, WebRecorder.WebRecorder>() instead would create a second,
      // separate instance.
      services.AddSingleton<IWebRecorder>(sp => sp.GetRequiredService<WebRecorder.WebRecorder>());
      services.AddSingleton<IWebRecorderHandlers>(sp => sp.GetRequiredService<WebRecorder.WebRecorder>());
      services.AddSingleton<IChromeEventHandlerHelper, ChromeEventHandlerHelper>();
      services.AddSingleton<IWebMouseEventHandler, ChromeWebMouseEventHandler>();
      services.AddSingleton<ActionQueues>();
      // Same forwarding pattern: IRecorderLogic, ISapRecorderLogic and the concrete RecorderLogic
      // share a single instance, so state set through one interface is visible through the other.
      services.AddSingleton<IRecorderLogic>(sp => sp.GetRequiredService<RecorderLogic.RecorderLogic>());
      services.AddSingleton<ISapRecorderLogic>(sp => sp.GetRequiredService<RecorderLogic.RecorderLogic>());
      
      //Web Rules
      services.AddSingleton<RuleDiscoveryHandler>(sp =>
      {
        // The collaborators are created by hand rather than resolved from the container. The one
        // messageParametersBuilder goes both into DefaultRulesHandler and into
        // RuleDiscoveryHandler, so those two share it. The factory runs once, on first resolution.
        var messageParametersBuilder = new MessageParametersBuilder();
        var rulesReader = new RulesReader();
        var defaultRulesHandler = new DefaultRulesHandler(messageParametersBuilder);
        var tableDiscoveryHandler = new TableDiscoveryHandler();

        return new RuleDiscoveryHandler(rulesReader, defaultRulesHandler, messageParametersBuilder, tableDiscoveryHandler);
      });
      services.AddSingleton<IAutoGenerateRuleHandler>(sp =>
      {
        // This is a separate MessageParametersBuilder instance, not the one held inside
        // RuleDiscoveryHandler. The RuleDiscoveryHandler resolved on the next lines is the
        // singleton built by the factory above.
        var messageParametersBuilder = new MessageParametersBuilder();
        var aiPromptService = sp.GetRequiredService<IAiPromptService>();
        var ruleDiscoveryHandler = sp.GetRequiredService<RuleDiscoveryHandler>();

        return new AutoGenerateRuleHandler(messageParametersBuilder, aiPromptService, ruleDiscoveryHandler);
      });

      //Main
      services.AddSingleton<PlaywrightBrowserProvider>();
      services.AddSingleton<IPlaywrightRecordingSessionManager, PlaywrightRecordingSessionManager>();
      services.AddSingleton<IPlayRunner, PlayRunner>();
      services.AddSingleton<IInstructionPlayer, InstructionPlayer>();
      services.AddSingleton<IPluginTypeCalculator, PluginTypeCalculator>();
      services.AddSingleton<IFlatSortedInstructionsListBuilder, FlatSortedInstructionsListBuilder>();
      services.AddSingleton<IVariablesResolver, VariablesResolver>();
      services.AddSingleton<IExpressionEvaluator, ExpressionEvaluator>();
      services.AddSingleton<IPlayParameters, PlayParameters>();
      services.AddSingleton<IVariablesStringFormatter, VariablesStringFormatter>();
      services.AddSingleton<IScriptRunResultDeserializer, ScriptRunResultDeserializer>();
      services.AddSingleton<IJsonScriptSourceFactory, JsonScriptSourceFactory>();
      services.AddSingleton<ILocalJsonScriptHandler, LocalJsonScriptHandler>();
      services.AddSingleton<IRemoteJsonScriptHandler, RemoteJsonScriptHandler>();
      services.AddSingleton<IFeatureFlagService, FeatureFlagService>();
      services.AddSingleton<IInstructionVariableHelper, InstructionVariableHelper>();

      //Plugins
      services.AddSingleton<ICommandPlugin, CommandPlugin>();
      services.AddSingleton<IRandomPlayerPlugin, RandomPlayerPlugin>();
      services.AddSingleton<IWebPlayerPlugin, WebPlayerPlugin>();
      services.AddSingleton<IManualPlugin, ManualPlugin>();
      services.AddSingleton<IDummyPlugin, DummyPlugin>();
      services.AddSingleton<IParameterPlugin, ParameterPlugin>();

      //Web Player
      services.AddSingleton<IWebPlayer, PlayerLogic.WebPlayer.WebPlayer>();
      // One HttpClient is shared by every consumer that asks for it, including anything
      // HttpClientWrapper receives from the container.
      services.AddSingleton<HttpClient>();
      services.AddSingleton<IHttpClientWrapper, HttpClientWrapper>();
      services.AddSingleton<IS3HttpClientProvider, S3HttpClientProvider>();
      services.AddSingleton<IPatchVersionHelper, PatchVersionHelper>();
      services.AddSingleton<IFileSystemHelper, FileSystemHelper>();
      services.AddSingleton<IBaseDriverWizard, BaseDriverWizard>();
      services.AddSingleton<IChromeDriverWizard, ChromeDriverWizard>();
      services.AddSingleton<IEdgeDriverWizard, EdgeDriverWizard>();
      services.AddSingleton<IChromeForTestingDownloader, ChromeForTestingDownloader>();
      services.AddSingleton<ISeleniumWebDriversDeployer, SeleniumWebDriversDeployer>();
      services.AddSingleton<IWebAutomationIntegratorsRepository, SeleniumIntegratorsRepository>();
      services.AddSingleton<IPlaywrightManagerService, PlaywrightManagerService>();
      services.AddSingleton<IPlaywrightHelper, PlaywrightHelper>();
      
      // Playback Engine Architecture
      services.AddSingleton<IPlaybackEngineResolver, PlaybackEngineResolver>();
      // Both the interface and the concrete engine are transient, so each resolution yields a
      // fresh PlaywrightPlaybackEngine. The two registrations never share an instance.
      services.AddTransient<IWebPlaybackEngine, PlaywrightPlaybackEngine>();
      services.AddTransient<PlaywrightPlaybackEngine>();
      // A singleton that receives this Func can create a new transient engine on each call,
      // instead of keeping the one engine it would get through constructor injection. The lambda
      // captures the provider, so resolution happens at call time.
      services.AddSingleton<Func<PlaywrightPlaybackEngine>>(sp => 
        () => sp.GetRequiredService<PlaywrightPlaybackEngine>());
      
      // Selenium Integrators
      services.AddSingleton<IChromeWebAutomationIntegrator>(sp => new ChromeSeleniumIntegrator(
        sp.GetRequiredService<IPlayerSettingsProvider>(),
        sp.GetRequiredService<IPlayerAppContext>(),
        sp.GetRequiredService<IRecorderLogic>(),
        sp.GetRequiredService<ICyvovelJavascriptHelper>(),
        sp.GetRequiredService<IDynamicWebProxy>(),
        sp.GetRequiredService<ICSharpUtils>()));

      // Built with the same six dependencies as the Chrome integrator above. Explicit construction
      // pins which constructor and arguments are used.
      services.AddSingleton<IEdgeWebAutomationIntegrator>(sp => new EdgeSeleniumIntegrator(
        sp.GetRequiredService<IPlayerSettingsProvider>(),
        sp.GetRequiredService<IPlayerAppContext>(),
        sp.GetRequiredService<IRecorderLogic>(),
        sp.GetRequiredService<ICyvovelJavascriptHelper>(),
        sp.GetRequiredService<IDynamicWebProxy>(),
        sp.GetRequiredService<ICSharpUtils>()));

      services.AddSingleton<XPathBuilder>();
      services.AddSingleton<WebInstructionPlayer>();
      // WebInstructionAIPlayer is given its own new RulesReader instead of a resolved one. Every
      // other argument comes from the container, so a missing registration for any of them only
      // surfaces on first resolution.
      services.AddSingleton<WebInstructionAIPlayer>(sp => new WebInstructionAIPlayer(
          sp.GetRequiredService<IAiService>(),
          sp.GetRequiredService<IAiPromptService>(),
          sp.GetRequiredService<IWebAutomationIntegratorsRepository>(),
          new RulesReader(),
          sp.GetRequiredService<IInstructionExecuteManager>(),
          sp.GetRequiredService<IInstructionVariableHelper>(),
          sp.GetRequiredService<IUserAiAccessLevel>(),
          sp.GetRequiredService<IVariablesStringFormatter>()
          ));

      services.AddSingleton<IWebSystemMessageInstructionPlayer, WebSystemMessageInstructionPlayer>();
      services.AddSingleton<ICaptureElementInstructionPlayer, CaptureElementInstructionPlayer>();
      services.AddSingleton<ICookieInstructionPlayer, CookieInstructionPlayer>();
      services.AddSingleton<WebRecorderEventSimulator>();
      services.AddSingleton<WebInstructionErrorHandler>();
      services.AddSingleton<IElementFinder, SeleniumElementFinder>();
      services.AddSingleton<IWebSelectorBuilder, WebSelectorBuilder>();
      services.AddSingleton<CyvovelEventNodeGetter>();
      services.AddSingleton<RecorderElementTagComparisonXpathBuilder>();
      services.AddSingleton<ProtectionModeChangerForIeSelenium>();
      services.AddSingleton<ICyvovelJavascriptHelper, CyvovelJavascriptHelper>();
      
      //Commands Factory
      services.AddSingleton<ICommandsFactory, CommandsFactory>();
      
      // AI
      services.AddSingleton<IUserAiAccessLevel, UserAiAccessLevel>();
      // AiService is resolved only by its concrete type, while consumers asking for IAiService
      // receive AiServiceRouter.
      services.AddSingleton<AiService>();
      services.AddSingleton<IAiService, AiServiceRouter>();

      services.AddSingleton<IAiPromptService, AiPromptService>();
      services.AddSingleton<LocotaGatewayClient>();

      //Sap Classic
      services.AddSingleton<SapGuiPlaying>();
      services.AddSingleton<SapGuiHandler>();
      services.AddSingleton<SapGuiInstructionBuilder>();
      services.AddSingleton<SapGuiGlobalFunctions>();
      services.AddSingleton<SapGuiVKeyActionHandler>();
      services.AddSingleton<SapGuiConnectionHandler>();
      services.AddSingleton<HighlightLocators>();
      services.AddSingleton<SapGuiVariablesBuilder>();
      services.AddSingleton<GuiComponentLocatorHelper>();
      services.AddSingleton<GuiComponentLocatorInTableHelper>();
      services.AddSingleton<SapGuiSelectorBuilder>();
      services.AddSingleton<ComponentPlayingHandlerFactory>();
      services.AddSingleton<ScreenshotManagerForSapGui>();      
      // ISapGuiPlayer, ISapGuiApplication and SapGuiPlaying all resolve to the same singleton, so
      // player and application calls act on one shared object.
      services.AddSingleton<ISapGuiPlayer>(sp => sp.GetRequiredService<SapGuiPlaying>());
      services.AddSingleton<ISapGuiApplication>(sp => sp.GetRequiredService<SapGuiPlaying>());
      // With a factory lambda and no explicit type argument, the service type is inferred from the
      // lambda's return type. SapGuiAIPlayer is therefore resolvable only by its concrete class,
      // not through any interface.
      services.AddSingleton(sp => new SapGuiAIPlayer(
          sp.GetRequiredService<IAiService>(),
          sp.GetRequiredService<IAiPromptService>(),
          sp.GetRequiredService<SapGuiSelectorBuilder>(),
          sp.GetRequiredService<IInstructionExecuteManager>(),
          sp.GetRequiredService<IInstructionVariableHelper>(),
          sp.GetRequiredService<SapGuiGlobalFunctions>(),
          sp.GetRequiredService<IVariablesStringFormatter>()
      ));

    }

    /// <summary>
    /// Call this once the provider has been built from the collection filled by Register. Code that
    /// reads IocContainer.ServiceProvider before this call does not get this provider.
    /// </summary>
    public static void InitServiceProvider(IServiceProvider serviceProvider)
    {
      IocContainer.ServiceProvider = serviceProvider;
    }
  }
}
