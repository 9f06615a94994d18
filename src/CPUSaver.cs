/*
 * Lowers Application.targetFrameRate from maxFrameRate to minFrameRate once no key has been held
 * for addTime seconds and GLB.buildingModel is false. It restores the maximum when either becomes
 * true. Every Update also counts frames and, once per updateFrequency seconds, stores the measured
 * rate in frameRate.
 */
using UnityEngine;

public class CPUSaver : MonoBehaviour
{
	// when no input happens for a while, the target frame rate is lowered to save CPU
	public double updateFrequency = 1;
	public bool isIdle = false;
	private float sleepTime = 0;
	private float addTime = 2.0f;
	private int minFrameRate = 10;
	private int maxFrameRate = 60;

	public double frameRate;
	private int frames;
	private float elapsedTime;

	void Awake()
	{
		Application.targetFrameRate = maxFrameRate;
		sleepTime = Time.time + addTime;
		frames = 0;
	}

	void Update()
	{
		if (!enabled) return;

		frames++;
		elapsedTime += Time.deltaTime;

		if (elapsedTime >= updateFrequency)
		{
			// Example: 45 frames counted while elapsedTime reached 1.02 with updateFrequency 1
			// gives 45, because the divisor is updateFrequency and not the exact elapsed time.
			frameRate = frames / updateFrequency;
			elapsedTime = 0;
			frames = 0;
		}

		if (GLB.buildingModel)
		{
			isIdle = false;
			// While a model is being built, the idle deadline keeps moving forward, so idling can
			// only start addTime seconds after building ends.
			sleepTime = Time.time + addTime;

            if (Application.targetFrameRate != maxFrameRate )
            {
                Application.targetFrameRate = maxFrameRate;
            }
		}
		else
		{
			if (Input.anyKey)
			{
				sleepTime = Time.time + addTime;
				if (Application.targetFrameRate != maxFrameRate )
				{
					Application.targetFrameRate = maxFrameRate;
				}
				isIdle = false;
			}
			else if (sleepTime < Time.time)
			{
				isIdle = true;
				// The rate only drops when it is still at the maximum, so a rate set to any other
				// value elsewhere is left alone.
				if (Application.targetFrameRate == maxFrameRate )
				{
					Application.targetFrameRate = minFrameRate;
				}
			}
		}
	}
}
