namespace RennoLix.RTX64.Utility
{

  /// <summary>
  /// Numeric IDs are passed to the help system, so existing values must never change.
  /// </summary>
  public enum HelpTopic
  {
    /// <summary>
    /// Set to the highest ID in use, 4001083, above debugger_remote_attach 4001082; raise it
    /// whenever a larger ID is added.
    /// </summary>
    MAX = 4001083,

    // RTX64 Desktop Topics
    /// <summary>Help topic number ID for the RTX64 Control Panel Overview help topic.</summary>
    control_panel_home = 4001000,

    /// <summary>Help topic number ID for the 'Welcome' help topic in the RTX64 Software Development Kit.</summary>
    sdk_welcome_screen = 4001001,

    /// <summary>Help topic number ID for the new RTX64 Subsystem web page in help.</summary>
    control_panel_subsystem = 4001002,

    /// <summary>Help topic number ID for the new RTX64 System Behavior web page in help.</summary>
    control_panel_system_behavior = 4001003,

    /// <summary>Help topic number ID for the new RTX64 Memory Allocation web page in help.</summary>
    control_panel_memory_allocation = 4001004,

    /// <summary>Help topic number ID for the new RTX64 Monitoring web page in help.</summary>
    control_panel_monitoring = 4001005,

    /// <summary>Help topic number ID for the new RTX64 Watchdog web page in help.</summary>
    control_panel_watchdog = 4001006,

    /// <summary>Help topic number ID for the new RTX64 Exception web page in help.</summary>
    control_panel_exception = 4001007,

    /// <summary>Help topic number ID for the new RTX64 Power Management web page in help.</summary>
    control_panel_power_management = 4001008,

    /// <summary>Help topic number ID for the new RTX64 Search Path web page in help.</summary>
    control_panel_search_path = 4001009,

    /// <summary>Help topic number ID for the new RTX64 Control Network web page in help.</summary>
    control_panel_control_network = 4001010,

    /// <summary>Help topic number ID for the new RTX64 Manage RTSS Interfaces web page in help.</summary>
    control_panel_manage_interfaces = 4001013,

    /// <summary>Help topic number ID for the new RTX64 Application Output web page in help.</summary>
    control_panel_application_output = 4001080,

    /// <summary>Help topic number ID for the new RTX64 Debugger Configuration web page in help.</summary>
    control_panel_debugger_config = 4001081,

    /// <summary>Help topic number ID for the new Activation Configuration Utility web page in help.</summary>
    activation_configuration_utility = 4001014,

    /// <summary>Help topic number ID for the new Latency Viewer Utility web page in help.</summary>
    latency_view_utility = 4001015,

    /// <summary>Help topic number ID for the new Monitor Utility web page in help.</summary>
    monitor_utility = 4001016,

    /// <summary>Help topic number ID for the new RTX64 Server web page in help.</summary>
    server_utility = 4001017,

    /// <summary>Help topic number ID for the new Task Manager Utility web page in help.</summary>
    task_manager_utility = 4001018,

    /// <summary>Help topic number ID for the new System Tray Application web page in help.</summary>
    system_tray_application = 4001019,

    /// <summary>Help topic number ID for the new Tracealyzer Tool web page in help.</summary>
    tracealyzer_tool = 4001020,

    /// <summary>Help topic number ID for the new Visual Studio Project Wizard topic for RTSS applications.</summary>
    visual_studio_project_wizard_rtss = 4001021,

    /// <summary>Help topic number ID for the new Visual Studio Project Wizard topic for RTDLL applications.</summary>
    visual_studio_project_wizard_rtdll = 4001022,

    /// <summary>Help topic number ID for the new Visual Studio Project Wizard general topic for RTX64 applications.</summary>
    visual_studio_project_wizard_general = 4001023,

    /// <summary>Help topic number ID for the new help top-level topic.</summary>
    help_top_level = 4001024,

    /// <summary>Help topic number for the new Windows Device Manager web page in the help system.</summary>
    windows_device_manager = 4001025,

    /// <summary>Help topic number ID for help system Core topic Welcome.</summary>
    core__Welcome = 4001026,

    /// <summary>Help topic number ID for help system Core topic UserInterface.</summary>
    core__UserInterface = 4001027,

    /// <summary>Help topic number ID for help system Core topic CreatingAndLoadingTraces.</summary>
    core__CreatingAndLoadingTraces = 4001028,

    /// <summary>Help topic number ID for help system Core topic RealTimeTracing.</summary>
    real_time_debugger_attach = 4001029,

    /// <summary>Help topic number ID for help system Core topic UserEventIntroduction.</summary>
    core__UserEventIntroduction = 4001030,

    /// <summary>Help topic number ID for help system Core topic IntervalStateIntroduction.</summary>
    core__IntervalStateIntroduction = 4001031,

    /// <summary>Help topic number ID for help system Core topic SchedulingIntensity.</summary>
    core__SchedulingIntensity = 4001032,

    /// <summary>Help topic number ID for help system Core topic CpuLoadGraph.</summary>
    core__CpuLoadGraph = 4001033,

    /// <summary>Help topic number ID for help system Core topic EventIntensityGraph.</summary>
    core__EventIntensityGraph = 4001034,

    /// <summary>Help topic number ID for help system Core topic EventLog.</summary>
    core__EventLog = 4001035,

    /// <summary>Help topic number ID for help system Core topic IntervalStateViews.</summary>
    core__IntervalStateViews = 4001036,

    /// <summary>Help topic number ID for help system Core topic TraceView.</summary>
    core__TraceView = 4001038,

    /// <summary>Help topic number ID for help system Core topic UserEventSignal.</summary>
    core__UserEventSignal = 4001039,

    /// <summary>Help topic number ID for help system Core topic TraceViewVertical.</summary>
    core__TraceView_Vertical = 4001040,

    /// <summary>Help topic number ID for help system Core topic ViewPortOverview.</summary>
    core__ViewPortOverview = 4001041,

    /// <summary>Help topic number ID for help system Core topic ActorOverview.</summary>
    core__ActorOverview = 4001042,

    /// <summary>Help topic number ID for help system Core topic AllViews.</summary>
    core__AllViews = 4001043,

    /// <summary>Help topic number ID for help system Core topic Bookmarks.</summary>
    core__Bookmarks = 4001045,

    /// <summary>Help topic number ID for help system Core topic ExportActorData.</summary>
    core__ExportActorData = 4001046,

    /// <summary>Help topic number ID for help system Core topic Filter.</summary>
    core__Filter = 4001047,

    /// <summary>Help topic number ID for help system Core topic Finder.</summary>
    core__Finder = 4001048,

    /// <summary>Help topic number ID for help system Core topic InstanceDetails.</summary>
    core__InstanceDetails = 4001049,

    /// <summary>Help topic number ID for help system Core topic IntervalInstances.</summary>
    core__IntervalInstances = 4001050,

    /// <summary>Help topic number ID for help system Core topic KeyboardMapping.</summary>
    core__KeyboardMapping = 4001051,

    /// <summary>Help topic number ID for help system Core topic NavigationBar.</summary>
    core__NavigationBar = 4001052,

    /// <summary>Help topic number ID for help system Core topic KernelObjectList.</summary>
    core__KernelObjectList = 4001053,

    /// <summary>Help topic number ID for help system Core topic PerformedEvents.</summary>
    core__PerformedEvents = 4001054,

    /// <summary>Help topic number ID for help system Core topic SelectionDetails.</summary>
    core__SelectionDetails = 4001055,

    /// <summary>Help topic number ID for help system Core topic TraceOverview.</summary>
    core__TraceOverview = 4001056,

    /// <summary>Help topic number ID for help system Core topic SettingsDialog.</summary>
    core__SettingsDialog = 4001057,

    /// <summary>Help topic number ID for help system Core topic DockingSettings.</summary>
    core__DockingSettings = 4001058,

    /// <summary>Help topic number ID for help system Core topic GeneralSettings.</summary>
    core__GeneralSettings = 4001059,

    /// <summary>Help topic number ID for help system Core topic GlobalSettings.</summary>
    core__GlobalSettings = 4001060,

    /// <summary>Help topic number ID for help system Core topic NavigationBarSettings.</summary>
    core__NavigationBarSettings = 4001061,

    /// <summary>Help topic number ID for help system Core topic PerformanceSettings.</summary>
    core__PerformanceSettings = 4001062,

    /// <summary>Help topic number ID for help system Core topic Terminology.</summary>
    core__Terminology = 4001063,

    /// <summary>Help topic number ID for help system Core topic Support.</summary>
    core__Support = 4001064,

    /// <summary>Help topic number ID for help system Core topic KernelServiceCallIntensity.</summary>
    core__KernelServiceCallIntensity = 4001065,

    /// <summary>Help topic number ID for help system Core topic KernelCallBlockTime.</summary>
    core__KernelCallBlockTime = 4001066,

    /// <summary>Help topic number ID for help system Core topic ActorInstanceGraphs.</summary>
    core__ActorInstanceGraphs = 4001067,

    /// <summary>Help topic number ID for help system Core topic MaxConcurrency.</summary>
    stack_max_concurrency = 4001037,

    /// <summary>Help topic number ID for help system Core topic CommunicationFlow.</summary>
    core__CommunicationFlow = 4001068,

    /// <summary>Help topic number ID for help system Core topic StatisticsReport.</summary>
    core__StatisticsReport = 4001069,

    /// <summary>Help topic number ID for help system Core topic UserEventLog.</summary>
    core__UserEventLog = 4001070,

    /// <summary>Help topic number ID for help system Core topic UserEventSignalPlot.</summary>
    core__UserEventSignalPlot = 4001071,

    /// <summary>Help topic number ID for help system Core topic KernelObjectHistoryViewer.</summary>
    core__KernelObjectHistoryViewer = 4001072,

    /// <summary>Help topic number ID for help system Core topic Memory Heap.</summary>
    core__MemoryHeap = 4001073,

    /// <summary>Help topic number ID for help system Core topic Configuring Events.</summary>
    core__Configuring = 4001074,

    /// <summary>Help topic number ID for help system Core topic Open Session text box.</summary>
    core__OpenSession = 4001075,

    /// <summary>Help topic number ID for help system Core topic Thread Instance Properties dialog box.</summary>
    core__ThreadInstance = 4001077,

    /// <summary>Help topic number ID for help system Core topic Labels.</summary>
    core__Labels = 4001076,

    /// <summary>Help topic number ID for help system Core topic Raw Events.</summary>
    core__RawEvents = 4001078,

    /// <summary>Help topic number ID for help system Core topic Notes.</summary>
    core__Notes = 4001079,

    /// <summary>Help topic number ID for the new RTX64 Debugger Attach help topic.</summary>
    debugger_remote_attach = 4001082,
  };
}
