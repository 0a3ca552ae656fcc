// Stand-in for Unity's Standard Assets image effect: the renderer's depth of field, here only a
// behaviour that can be switched on and off.
namespace UnityStandardAssets.ImageEffects {
	public class DepthOfFieldDeprecated : UnityEngine.MonoBehaviour {
	}
}
