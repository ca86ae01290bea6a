// Namespaces the scripts import and never call: empty declarations satisfy their `using` lines.
namespace CatFramework { }
namespace Utils { }
namespace xk_System.Debug { }
namespace Spine.Unity { }
namespace DarkTonic.MasterAudio { }
namespace SimpleJSON { }
namespace CI.QuickLZ { }
namespace UnityEngine.Purchasing.Security { }
namespace UnityEngine.SocialPlatforms { }
