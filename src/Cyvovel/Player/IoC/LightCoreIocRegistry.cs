namespace Cyvovel.Player.IoC
{
	/// <summary>
	/// Builds the single application-wide container that the rest of the program resolves from
	/// through WeltaRa.IoC.IocContainer.Container.
	/// </summary>
	public static class LightCoreIocRegistry
	{
		/// <summary>
		/// Call this once at startup, before anything resolves from IocContainer.Container. Calling
		/// it again builds a new container and replaces the old one. Singletons already created by
		/// the old container are not carried over, so two instances of an "app-wide" service could
		/// then exist side by side.
		/// </summary>
		public static void Register()
		{
			// All registrations must be added before Build is called. The container is assigned
			// only after Build returns, so nothing can resolve a partly wired graph.
			var builder = new LightCore.ContainerBuilder();
			RegisterPlayer(builder);
			// Assigning to the static property publishes the container to every caller. Until this
			// line runs, the property holds whatever it held before Register was called.
			WeltaRa.IoC.IocContainer.Container = builder.Build();
		}
		/// <summary>
		/// There are three lifetimes here. SingletonLifecycle gives one instance for the whole
		/// process. PlayerRunSingletonLifeCycle gives one instance shared within a test run. A
		/// registration with no ControlledBy uses LightCore's default lifecycle, which hands out a
		/// new instance on each resolve. Moving a type between these changes whether its state
		/// survives from one run to the next.
		/// </summary>
		private static void RegisterPlayer(LightCore.IContainerBuilder builder)
		{
			// The proxy is the app-wide context, so every consumer sees the same context object
			// regardless of which run is active.
			builder.Register<TelraVan.Interfaces.IPlayerAppContext,TelraVan.PlayerAppContextProxy>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			// The web recorder is process-wide. Browser hooks it sets up are therefore not rebuilt
			// for each run.
			builder.Register<TelraVan.Interfaces.IWebRecorder,WebRecorder.WebRecorder>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			builder.Register<EvleVio.Localization.LocalizationHandler>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			// The recorder manager wrapper is a singleton. Any run-scoped dependency it takes in
			// its constructor is captured on first resolution and kept for the life of the
			// process.
			builder.Register<TelraVan.Interfaces.Recorder.IRecorderMgr,Cyvovel.Player.Record.RecorderMgrWrapper>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Interfaces.INavigationController,CyvovelPlayer.Wpf.NavigationController>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
#endif
			// This and the following run-scoped services are rebuilt per run. Do not cache
			// instances of them in a process-wide singleton, or the singleton will keep using the
			// first run's instance.
			builder.Register<WeltaRa.Api.Ifc.IActiveGuiRunner,Cyvovel.Player.Runner.ActiveGuiRunnerWrapper>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.Interfaces.Player.IPlayerSettingsProvider,TelraVan.Player.Settings.PlayerSettingsProvider>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IScreenshotRepository,PlayerLogic.ScreenshotRepository>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.Interfaces.Player.IJsonScriptSourceFactory,TelraVan.Player.Settings.JsonScriptSourceFactory>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.Interfaces.Player.ILocalJsonScriptHandler,TelraVan.Player.Settings.LocalJsonScriptHandler>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.Interfaces.Player.IRemoteJsonScriptHandler,TelraVan.Player.Settings.RemoteJsonScriptHandler>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.Interfaces.Player.IPlayerSettingsFileHandler,TelraVan.Player.Settings.PlayerSettingsFileHandler>().ControlledBy<PlayerRunSingletonLifeCycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayableScriptToModelConverter,CyvovelPlayer.Wpf.Mvvm.ScriptModel.Converters.PlayableScriptToModelConverter>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IScriptModelStringsBuilder,CyvovelPlayer.Wpf.Mvvm.ScriptModel.ScriptModelStringsBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IScriptModelResumeDataBuilder,CyvovelPlayer.Wpf.Mvvm.ScriptModel.ScriptModelResumeDataBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayableScriptModelBuilder,CyvovelPlayer.Wpf.Mvvm.ScriptModel.PlayableScriptModelBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IInstructionEvidenceComponentModelsInitializer,CyvovelPlayer.Wpf.Services.InstructionEvidenceComponentModelsInitializer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IInstructionModelSystemMessageTypeResolver,CyvovelPlayer.Wpf.Services.InstructionModelSystemMessageTypeResolver>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The launch and main windows are run-scoped. A WPF window cannot be shown again once
			// it has been closed, so each run needs its own.
			builder.Register<CyvovelPlayer.Wpf.Interfaces.ILaunchWindow,CyvovelPlayer.Wpf.LaunchWindow.LaunchWindow>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerMainWindow,CyvovelPlayer.Wpf.PlayerMainWindow>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			builder.Register<WeltaRa.Interfaces.ICyvovelExpressionsResolver,WeltaRa.ExpressionResolver.Cyvovel.CyvovelExpressionsResolver>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Interfaces.ISAPRecorderEngine,Cyvovel.Player.Record.SAP.SAPRecorderEngine>().ControlledBy<PlayerRunSingletonLifeCycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IActualValueResolver,CyvovelPlayer.Wpf.Services.ActualValueResolver>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IScriptModelService,CyvovelPlayer.Wpf.Services.ScriptModelService>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IResetRunDataService,CyvovelPlayer.Wpf.Services.ResetRunDataService>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IScriptLogicIntegrator,CyvovelPlayer.Wpf.Mvvm.Player.ViewModelHelpers.ScriptLogicIntegrator>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayLocationUpdater,CyvovelPlayer.Wpf.Mvvm.Player.ViewModelHelpers.PlayLocationUpdater>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IStepRunStatusUpdater,CyvovelPlayer.Wpf.Mvvm.Player.ViewModelHelpers.StepRunStatusUpdater>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IInstructionModelInitializer,CyvovelPlayer.Wpf.Services.InstructionModelInitializer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IStepModelInitializer,CyvovelPlayer.Wpf.Services.StepModelInitializer>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			builder.Register<PlayerLogic.Interfaces.IScriptRunResultDeserializer,PlayerLogic.ScriptRunResultDeserializer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IScriptRunReinitializer,PlayerLogic.ScriptRunReinitializer>().ControlledBy<PlayerRunSingletonLifeCycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPreSaveDataBuilder,CyvovelPlayer.Wpf.Mvvm.Player.PreSaveDataBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Player.About.IPlayerAboutViewModel,CyvovelPlayer.Wpf.Mvvm.Player.About.PlayerAboutViewModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			builder.Register<TelraVan.Interfaces.IStartupUtil,Cyvovel.Player.Utils.StartupUtilWrapper>().ControlledBy<PlayerRunSingletonLifeCycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerAboutView,CyvovelPlayer.Wpf.Mvvm.Player.About.PlayerAboutView>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerSettingsViewModel,CyvovelPlayer.Wpf.Mvvm.Player.Settings.PlayerSettingsViewModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The number-of-seconds validation is shared within a run, so it should not hold
			// per-dialog state.
			builder.Register<CyvovelPlayer.Wpf.Interfaces.INumberOfSecondsValidation,CyvovelPlayer.Wpf.Validations.NumberOfSecondsValidation>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerSettingsWindow,CyvovelPlayer.Wpf.Mvvm.Player.Settings.PlayerSettingsWindow>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			builder.Register<PlayerLogic.Interfaces.IScriptSaveService,PlayerLogic.ScriptSaveService>().ControlledBy<PlayerRunSingletonLifeCycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IDispatcherService,CyvovelPlayer.Wpf.Services.DispatcherService>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			builder.Register<PlayerLogic.Interfaces.IRunResultGenerator,PlayerLogic.RunResultGenerator>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IPlayerExternalActions,PlayerLogic.PlayerExternalActions>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// These two message boxes have no lifecycle, so each resolve creates a fresh box. This
			// keeps a closed box from being reused.
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Controls.CyvovelMessageBox.ICyvovelMessageBox,CyvovelPlayer.Wpf.Controls.CyvovelMessageBox.CyvovelMessageBox>();
			builder.Register<CyvovelPlayer.Wpf.Controls.CyvovelMessageBox2.ICyvovelMessageBox2,CyvovelPlayer.Wpf.Controls.CyvovelMessageBox2.CyvovelMessageBox2>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerInitializer,CyvovelPlayer.Wpf.PlayerInitializer>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			// The GUI initializer is registered by concrete class only, so callers must resolve
			// ProxyGuiInitializer itself, not an interface. It is created once per process.
			builder.Register<Cyvovel.Player.Gui.ProxyGuiInitializer>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			// These dialogs are resolved by concrete class and created anew on every resolve,
			// because a dialog window is shown once and then discarded.
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Controls.SapErrorMessageBox.SapErrorMessageBox>();
			builder.Register<CyvovelPlayer.Wpf.Controls.ErrorMessageBox.ErrorMessageBox>();
			builder.Register<CyvovelPlayer.Wpf.Controls.Recovery.RecoverMessageBox>();
			builder.Register<CyvovelPlayer.Wpf.Controls.UniversalRecorderSettingsDialog>();
#endif
			// The recorder settings are a process-wide singleton, so changes made through
			// UniversalRecorderSettingsDialog persist across runs while the process lives.
			builder.Register<Cyvovel.UniversalDocumenter.UniversalRecorderSettings>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			builder.Register<TelraVan.Interfaces.Recorder.IManualRecorderHandler,Cyvovel.Player.Record.Manual.ManualRecorderEngine>().ControlledBy<PlayerRunSingletonLifeCycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Controls.ManualStepDialog>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Recorder.TestInformationDialog>();
			builder.Register<CyvovelPlayer.Wpf.Controls.AdditionalMessagesDialog>();
			builder.Register<CyvovelPlayer.Wpf.Controls.NameAndDescriptionDialog>();
			builder.Register<CyvovelPlayer.Wpf.Controls.TamperedJavaDialog>();
			// The recorder window, model, view model, view and initializer share one run scope.
			// Within a run they therefore all see the same RecorderModel instance.
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IRecorderMainWindow,CyvovelPlayer.Wpf.RecorderMainWindow>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Recorder.RecorderModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IRecorderViewModel,CyvovelPlayer.Wpf.Mvvm.Recorder.RecorderViewModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IRecorderView,CyvovelPlayer.Wpf.Mvvm.Recorder.RecorderView>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IRecorderInitializer,CyvovelPlayer.Wpf.RecorderInitializer>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			// The recorder logic and the recovery logic are singletons. Anything run-scoped
			// injected into their constructors stays fixed at the instance resolved the first
			// time.
			builder.Register<PlayerLogic.Interfaces.IRecorderLogic,Cyvovel.Player.RecorderLogic.RecorderLogic>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			builder.Register<TelraVan.Interfaces.IRecoveryLogic,Cyvovel.Player.Recovery.RecoveryLogic>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			// The spy view model outlives runs. Unlike the other recorder view models, its state
			// is never reset per run.
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Recorder.SpyInstruction.SpyInstructionViewModel>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Recorder.ManualStep.ManualStepViewModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Recorder.RecordingOptions.RecordingOptionsViewModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The signature dialog is run-scoped, not per-resolve. Within a run the same window
			// instance is returned each time it is resolved.
			builder.Register<CyvovelPlayer.Wpf.Controls.Signature.SignatureDialog>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Recorder.RecordingOptions.RecordingOptionsView>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			// The Chrome event helper is process-wide, so event handling it keeps is shared by all
			// runs.
			builder.Register<PlatformConnector.Chrome.ChromeEventHandlerHelper>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Recorder.Finish.RecorderFinishViewModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Recorder.ManualInstruction.ManualInstructionViewModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Loading.TitleProvider.ILaunchFormTitleProviderFactory,CyvovelPlayer.Wpf.Mvvm.Loading.TitleProvider.LaunchFormTitleProviderFactory>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Loading.TitleProvider.IPlayerRecorderTitleProvider,CyvovelPlayer.Wpf.Mvvm.Loading.TitleProvider.PlayerRecorderTitleProvider>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Loading.TitleProvider.ICrSynchronizerTitleProvider,CyvovelPlayer.Wpf.Mvvm.Loading.TitleProvider.CrSynchronizerTitleProvider>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			// The web-site facade is a process-wide singleton registered by concrete class.
			builder.Register<Cyvovel.Player.WebSite.PlayerWebSiteFacade>().ControlledBy<LightCore.Lifecycle.SingletonLifecycle>();
			// The playback pipeline (script player, runner, navigator, accessor and provider)
			// shares one run scope. They observe the same script state during a run.
			builder.Register<PlayerLogic.Interfaces.IScriptPlayer,PlayerLogic.ScriptPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IPlayRunner,PlayerLogic.PlayRunner>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IInstructionPlayer,PlayerLogic.InstructionPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IScriptNavigator,PlayerLogic.ScriptNavigator>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IScriptAccessor,PlayerLogic.ScriptAccessor>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IScriptProvider,PlayerLogic.ScriptProvider>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.PlayerPlugins.IPluginTypeCalculator,PlayerLogic.PlayerPlugins.PluginTypeCalculator>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.Interfaces.Player.IFlatSortedInstructionsListBuilder,TelraVan.Player.PlayableScript.FlatSortedInstructionsListBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IScriptBuilder,PlayerLogic.ScriptBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.IVariablesResolver,PlayerLogic.VariablesResolver>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The play parameters are run-scoped, so parameters set for one run do not leak into
			// the next, provided each run gets a new scope.
			builder.Register<TelraVan.Interfaces.Player.IPlayParameters,PlayerLogic.PlayParameters>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.IVariablesStringFormatter,PlayerLogic.VariablesStringFormatter>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// Each player plugin is registered under its own interface. A plugin without a
			// registration here cannot be resolved.
			builder.Register<PlayerLogic.Interfaces.PlayerPlugins.ICommandPlugin,PlayerLogic.PlayerPlugins.CommandPlugin>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.PlayerPlugins.IRandomPlayerPlugin,PlayerLogic.PlayerPlugins.RandomPlayerPlugin>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.PlayerPlugins.IWebPlayerPlugin,PlayerLogic.PlayerPlugins.WebPlayerPlugin>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.PlayerPlugins.IManualPlugin,PlayerLogic.PlayerPlugins.ManualPlugin>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.PlayerPlugins.ISapPlayerPlugin,Cyvovel.Player.Record.SAP.SapPlayerPlugin>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.PlayerPlugins.IDummyPlugin,PlayerLogic.PlayerPlugins.DummyPlugin>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.PlayerPlugins.IParameterPlugin,PlayerLogic.PlayerPlugins.ParameterPlugin>().ControlledBy<PlayerRunSingletonLifeCycle>();
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Mvvm.Player.PlayerModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerViewModel,CyvovelPlayer.Wpf.Mvvm.Player.PlayerViewModel>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerView,CyvovelPlayer.Wpf.Mvvm.Player.PlayerView>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The finish and loading views and their view models are created anew on each resolve.
			// A view and its view model resolved separately are therefore distinct objects and are
			// not shared with other consumers.
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerFinishView,CyvovelPlayer.Wpf.Mvvm.Player.Finish.PlayerFinishView>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.IPlayerFinishViewModel,CyvovelPlayer.Wpf.Mvvm.Player.Finish.PlayerFinishViewModel>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.ILoadingView,CyvovelPlayer.Wpf.Mvvm.Loading.LoadingView>();
			builder.Register<CyvovelPlayer.Wpf.Interfaces.ILoadingViewModel,CyvovelPlayer.Wpf.Mvvm.Loading.LoadingViewModel>();
			// The popup and SAP session selection dialogs are created per resolve.
			builder.Register<CyvovelPlayer.Wpf.Controls.Commands.GetValuePopupCommandDialog>();
			builder.Register<CyvovelPlayer.Wpf.Controls.Commands.ShowPopupCommandDialog>();
			builder.Register<CyvovelPlayer.Wpf.Controls.Configuration.SapSessionSelectionDialog.SapSessionSelectionDialog>();
#endif
			builder.Register<PlayerLogic.Interfaces.WebPlayer.IWebPlayer,PlayerLogic.WebPlayer.WebPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The driver deployer and the browser integrators are run-scoped. Each run resolves
			// its own Chrome, Edge and IE integrator instances.
			builder.Register<PlayerLogic.Interfaces.ISeleniumWebDriversDeployer,PlayerLogic.WebPlayer.Selenium.SeleniumWebDriversDeployer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.WebPlayer.IWebAutomationIntegratorsRepository,PlayerLogic.WebPlayer.Selenium.SeleniumIntegratorsRepository>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.WebPlayer.IChromeWebAutomationIntegrator,PlayerLogic.WebPlayer.Selenium.ChromeSeleniumIntegrator>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.WebPlayer.IEdgeWebAutomationIntegrator,PlayerLogic.WebPlayer.Selenium.EdgeSeleniumIntegrator>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.WebPlayer.IIeWebAutomationIntegrator,PlayerLogic.WebPlayer.Selenium.IeSeleniumIntegrator>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<WebRecorderUtils.XPathBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.WebPlayer.WebInstructionPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.WebPlayer.IWebSystemMessageInstructionPlayer,PlayerLogic.WebPlayer.WebSystemMessageInstructionPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.WebPlayer.ICaptureElementIntoParameterInstructionPlayer,PlayerLogic.WebPlayer.CaptureElementIntoParameterInstructionPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.WebPlayer.IValidateFromCaptureElementIntoParameterInstructionPlayer,PlayerLogic.WebPlayer.ValidateForCaptureElementIntoParameterInstructionPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.WebPlayer.WebRecorderEventSimulator>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.WebPlayer.WebInstructionErrorHandler>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.WebRecorder.CyvovelEventNodeGetter>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<WebRecorderUtils.RecorderElementTagComparisonXpathBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// This IE-specific helper is run-scoped alongside IeSeleniumIntegrator.
			builder.Register<PlayerLogic.WebPlayer.Selenium.ProtectionModeChangerForIeSelenium>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The action executor has no lifecycle, so every consumer resolving it receives its
			// own instance, even within one run.
			builder.Register<PlayerLogic.WebPlayer.WebActionExecutor>();
			// The defect data builder and the reporter are run-scoped, so defect data gathered
			// belongs to the current run only.
#if WPF_UI
			builder.Register<CyvovelPlayer.Wpf.Services.Defect.DefectDataBuilder>().ControlledBy<PlayerRunSingletonLifeCycle>();
#endif
			builder.Register<PlayerLogic.PlayerDefectReporter>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The SAP GUI recorder, player, connection and step-runner services share one run
			// scope. Within a run they resolve to the same connection manager.
			builder.Register<TelraVan.Interfaces.Recorder.ISapGuiRecorderManager,Cyvovel.Player.SapGui.SapGuiRecorderManager>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.SapGui.SapGuiPlayerManager>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.SapGui.SapGuiConnectionManager>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.SapGui.SapStepRunner>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<PlayerLogic.Interfaces.SapPlayer.ISapPlayer,Cyvovel.Player.Record.SAP.SapPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// Each SAP instruction player and manager below is run-scoped. A type that another SAP
			// player depends on must stay registered here, or resolving that player will fail.
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionPlayer,Cyvovel.Player.Record.SAP.SapInstructionPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionSetPlayer,Cyvovel.Player.Record.SAP.SapInstructionSetPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.SapInstructionInputManager>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionInputPlayer,Cyvovel.Player.Record.SAP.SapInstructionInputPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionOperationPlayer,Cyvovel.Player.Record.SAP.SapInstructionOperationPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.SapInstructionTableManager>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionGridOperationPlayer,Cyvovel.Player.Record.SAP.SapInstructionGridOperationPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionSelectionPlayer,Cyvovel.Player.Record.SAP.SapInstructionSelectionPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.SapInstructionValidationManager>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionValidationPlayer,Cyvovel.Player.Record.SAP.SapInstructionValidationPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionValidationCellPlayer,Cyvovel.Player.Record.SAP.SapInstructionValidationCellPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// This contract lives in the TelraVan namespace, unlike its neighbours.
			// Consumers must request that exact interface type.
			builder.Register<TelraVan.Player.PlayableScript.ISapInstructionValidationRowPlayer,Cyvovel.Player.Record.SAP.SapInstructionValidationRowPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionSystemMessageValidationPlayer,Cyvovel.Player.Record.SAP.SapInstructionSystemMessageValidationPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.SapInstructionTreeManager>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionTreeNodeSetPlayer,Cyvovel.Player.Record.SAP.SapInstructionTreeNodeSetPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionProcessingRowPlayer,Cyvovel.Player.Record.SAP.SapInstructionProcessingRowPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionTreeSelectedItemPlayer,Cyvovel.Player.Record.SAP.SapInstructionTreeSelectedItemPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionTabPlayer,Cyvovel.Player.Record.SAP.SapInstructionTabPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionScreenPlayer,Cyvovel.Player.Record.SAP.SapInstructionScreenPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionFocusCellPlayer,Cyvovel.Player.Record.SAP.SapInstructionFocusCellPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<Cyvovel.Player.Record.SAP.ISapInstructionGridSelectColumnPlayer,Cyvovel.Player.Record.SAP.SapInstructionGridSelectColumnPlayer>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<WeltaRa.PlayerData.SapRecordingMessagesHandler>().ControlledBy<PlayerRunSingletonLifeCycle>();
			// The COM connector and the listener are run-scoped. A new run therefore resolves new
			// instances of both.
			builder.Register<TelraVan.Interfaces.ISapGuiComConnectorService,Cyvovel.Player.SapGui.SapGuiComConnectorService>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.Interfaces.ISapListener,Cyvovel.Player.SapGui.SapListener>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.IImportTransportsUtil,Cyvovel.Player.SapGui.ImportTransportsLogic.ImportTransportsUtil>().ControlledBy<PlayerRunSingletonLifeCycle>();
			builder.Register<TelraVan.Interfaces.ISapSessionListLoader,Cyvovel.Player.Gui.ChooseSapSessionFormHelpers.SapSessionListLoader>().ControlledBy<PlayerRunSingletonLifeCycle>();
		}
	}
}
