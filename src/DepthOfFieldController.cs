/*
 * Runs a timed depth-of-field pulse on the DepthOfField component of the same object. Start turns
 * the component off, and StartDepthOfFieldEffect records the start time, duration and intensity.
 * Update, which runs only once OnLevelStarted has arrived, turns the elapsed time into a
 * rise-hold-fall envelope, scales strength by it and turns the component off when the time runs
 * out.
 */
using UnityEngine;
using LibUniSWF;
using Events;

public class DepthOfFieldController : MonoBehaviour {
	
	
	//#region NON SERIALIZABLE MEMBERS

    protected bool started = false;

    protected DepthOfField depthOfField = null;
    protected bool effectOn = false;
    protected float effectStartTime = 0;
    protected float effectDuration = 0;
    protected float effectIntensity = 0;

	//#endregion
	
	public class DepthOfFieldEffectData
	{
		public float startTime;
		public float duration;
		public float intensity;
	}
	
	//#region EVENTS
	void Start()
	{
		this.depthOfField = this.GetComponent<DepthOfField>();
		this.depthOfField.enabled = false;
		effectOn = false;

	}
	
	void Update()
	{
		
		if(!started) return;

        if (effectOn)
        {

            float time = TimeManager.Instance.MasterSource.TotalTime;
            // normTime is 0 at the effect's start time and 1 when its duration has elapsed.
            float normTime = (time - this.effectStartTime) / this.effectDuration;

            if (normTime > 1.0f)
            {

                effectOn = false;

            }
            else
            {

                float strengthCoeff;

                // The envelope rises from 0 to 1 over the first 15%, holds at 1 until 75%, then
                // falls back to 0 over the last 25%. At normTime 0.9, for example, strengthCoeff =
                // 1 − 0.15/0.25 = 0.4.
                if (normTime < 0.15f)
                {

                    strengthCoeff = normTime / 0.15f;

                }
                else
                {

                    if (normTime < 0.75f)
                    {

                        strengthCoeff = 1.0f;

                    }
                    else
                    {

                        strengthCoeff = 1.0f - (normTime - 0.75f) / 0.25f;
                    }

                }

                depthOfField.strength = strengthCoeff * this.effectIntensity;

            }

            // The component stays enabled while the effect runs and is disabled on the frame the
            // time runs out.
            this.depthOfField.enabled = effectOn;

        }
		
	}

	void OnLevelStarted()
    {

        started = true;
        
    }
	
	public void StartDepthOfFieldEffect(DepthOfFieldController.DepthOfFieldEffectData depthOfFieldEffectData)
	{
		
		// A weaker request is ignored while an effect is running; an equal or stronger one
		// restarts the effect with its own timing.
		if (effectOn && this.effectIntensity > depthOfFieldEffectData.intensity)
			return;

        effectOn = true;
		effectStartTime = depthOfFieldEffectData.startTime;
		effectDuration = depthOfFieldEffectData.duration;
		effectIntensity = depthOfFieldEffectData.intensity;

	}

	/// <summary>
	/// Changes the intensity of a running effect only; its timing and envelope carry on unchanged.
	/// </summary>
	public void UpdateDepthOfFieldEffect(float intensity)
	{
		if (this.effectOn)
		{
			this.effectIntensity = intensity;
		}
	}

	//#endregion
}
