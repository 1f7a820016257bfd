// Stand-in for the script runtimes and packages the scripts name: Boo/UnityScript runtime helpers; empty namespaces otherwise.
using System;
using System.Collections;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type toType) =>
			value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj) => obj is IEnumerable e ? e.GetEnumerator() : new[] { obj }.GetEnumerator();
	}
}

namespace UnityEngine.SceneManagement { internal class SceneManagementNamespace { } }
namespace DG.Tweening { internal class TweeningNamespace { } }
namespace UnityStandardAssets.ImageEffects { internal class ImageEffectsNamespace { } }
namespace Vectrosity { internal class VectrosityNamespace { } }
