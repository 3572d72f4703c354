/*
 * Colors the pointer trail by the highest stage reached and moves the trail with the pointer,
 * showing it only while pressed. The gradient is reapplied on each stage-change event.
 */
using UnityEngine;

public class InputTrail : MonoBehaviour 
{
    [SerializeField] private Gradient[] gradients = new Gradient[10];
    [SerializeField] private TrailRenderer trailRenderer;
    [SerializeField] private ParticleSystem particleSystem;
    [SerializeField] private InputController inputController;

    void OnEnable()
    {
        // The handler is added on enable and removed on disable, so a disabled trail gets no stage
        // events.
        GameController.onStageChanged += OnStageChanged;
    }
    void OnDisable()
    {
        GameController.onStageChanged -= OnStageChanged;
    }
    void OnStageChanged(int stage)
    {
        // The thresholds are checked in ascending order, so the first match wins. With a highest
        // stage of 450, the checks below 100, 200 and 400 fail and the one below 800 passes, which
        // gives gradients[3]. Any value from 3000 up uses gradients[9], so the array needs ten
        // entries.
        if(Statistics.HighestStage < 100)
        {
            trailRenderer.colorGradient = gradients[0];
        }
        else if(Statistics.HighestStage < 200)
        {
            trailRenderer.colorGradient = gradients[1];
        }
        else if(Statistics.HighestStage < 400)
        {
            trailRenderer.colorGradient = gradients[2];
        }
        else if(Statistics.HighestStage < 800)
        {
            trailRenderer.colorGradient = gradients[3];
        }
        else if(Statistics.HighestStage < 1200)
        {
            trailRenderer.colorGradient = gradients[4];
        }
        else if(Statistics.HighestStage < 1600)
        {
            trailRenderer.colorGradient = gradients[5];
        }
        else if(Statistics.HighestStage < 2000)
        {
            trailRenderer.colorGradient = gradients[6];
        }
        else if(Statistics.HighestStage < 2500)
        {
            trailRenderer.colorGradient = gradients[7];
        }
        else if(Statistics.HighestStage < 3000)
        {
            trailRenderer.colorGradient = gradients[8];
        }
        else
        {
            trailRenderer.colorGradient = gradients[9];
        }
    }
    /// <summary>
    /// Lets callers apply the gradient directly without waiting for the next stage event.
    /// </summary>
    public void SetStage(int stage)
    {
        OnStageChanged(stage);
    }

    void Update()
    {
        // WorldPosition changes only while pressed, so after release the trail stays at the last
        // pressed point.
        transform.localPosition = inputController.WorldPosition;
        if(inputController.IsPress)
        {
            trailRenderer .enabled = true;
        }
        else
        {
            trailRenderer .enabled = false;
        }
    }
}
