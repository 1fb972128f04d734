// Stand-in for the TouchScript gesture library: an input device stand-in. A flick gesture holds
// the screen positions a host hands it; no touch screen is read.
using UnityEngine;

namespace TouchScript.Gestures
{
	public class FlickGesture : MonoBehaviour
	{
		public Vector2 NormalizedScreenPosition;
		public Vector2 PreviousNormalizedScreenPosition;
	}
}
