// Stand-in for the packages the scripts name but don't call: empty namespaces.
namespace Boo.Lang { internal class BooLangNamespace { } }
namespace UnityEngine.SceneManagement { internal class SceneManagementNamespace { } }
namespace DG.Tweening { internal class TweeningNamespace { } }
namespace UnityStandardAssets.ImageEffects { internal class ImageEffectsNamespace { } }
namespace Vectrosity { internal class VectrosityNamespace { } }
