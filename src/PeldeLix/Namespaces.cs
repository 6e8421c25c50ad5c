// Framework namespaces that scripts import and from which nothing is used here.
namespace PeldeLix.Module.Invoke { }
namespace PeldeLix.Tools.Particles { }
namespace PeldeLix.Tools.DebugTool { }
namespace PeldeLix.Module.Account { }
namespace PeldeLix.Module.InputManager { }
namespace PeldeLix.Module.UserSettings { }
namespace PeldeLix.Module.UserSettings.UITemplate { }
namespace PeldeLix.Module.UserSettings.Sound { }
namespace PeldeLix.Module.Display { }
