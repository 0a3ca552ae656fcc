using UnityEngine;

public class FPSSampler : MonoBehaviour {

	private float deltaTime = 0.0f;
	private float fpsSum = 0.0f;
	private int i = 0;
	public int sampleCount = 300;
	public string sceneName;
	private bool done = false;

	void Update () {
		
		if(done) return;

		if (i == 0) deltaTime = Time.deltaTime;
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		fpsSum += 1.0f / deltaTime;

		// Pre-increment counts this frame's sample first, so this fires once, when sampleCount
		// samples are summed; done then stops all sampling.
		if(++i == sampleCount)
		{
			long fpsAvg = (long)(fpsSum/sampleCount);
			if(Debug.isDebugBuild)
				Debug.Log("FPS: " + fpsAvg);

			TapjoyUnity.Tapjoy.TrackEvent ("FPS", sceneName, fpsAvg);


			done = true;
		}
	}
}
