/*
 * Keeps one weak point, created from a bundle prefab and hidden in Start, and shows it at random
 * while generation is on. StartGenerate launches a coroutine that once a second rolls against a
 * probability and shows the point if it is hidden; StopGenerate ends that loop and hides it. Each
 * showing gets a position, size, duration and speed that scale with the current stage in steps of
 * 5 or 10 stages.
 */
using System.Collections;
using UnityEngine;

public class WeakPointGenerator : MonoBehaviour
{
    /// <summary>
    /// Paired by index with radiusList, so each center has its own spawn radius.
    /// </summary>
    Vector2[] pointList = new Vector2[] {
                                                                            new Vector2( 0f, 2.46f ),
                                                                            new Vector2( 0f, 0.88f ) };
    float[] radiusList = new float[] {
                                                                        0.95f,
                                                                        1.04f };

    private WeakPoint weakPoint;

    private bool isGenerate;
    private Coroutine generatorCoroutine;



    private void Start()
    {
        weakPoint = Instantiate(
            SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(
                (string)SingletonScriptableObject<GameConfig>.Instance.bundlePrefabs,
                "WeakPoint")).GetComponent<WeakPoint>();
        weakPoint.Hide();
    }

    public void StartGenerate(
        float bonus = 0f)
    {
        // The flag keeps a second coroutine from starting while one runs.
        if (isGenerate)
        {
            return;
        }

        isGenerate = true;
        generatorCoroutine = StartCoroutine(Generator(bonus));
    }

    public void StopGenerate()
    {
        isGenerate = false;

        if (generatorCoroutine != null)
        {
            StopCoroutine(generatorCoroutine);
            generatorCoroutine = null;
        }

        HideWeakPoint();
    }

    public void GenerateWeakPoint()
    {
        if (!isGenerate)
        {
            return;
        }

        if (weakPoint.IsShow)
        {
            return;
        }

        weakPoint.Show(
            GetPosition(),
            Vector3.one * GetSize(),
            GetDuration(),
            GetSpeed(),
            true);
    }

    public void HideWeakPoint()
    {
        weakPoint.Hide();
    }

    public WeakPoint GetWeakPoint()
    {
        return weakPoint;
    }

    private Vector3 GetPosition()
    {
        // One index picks both center and radius, e.g. index 1 spawns within 1.04 of (0, 0.88).
        var index = UnityEngine.Random.Range(0, pointList.Length);

        return
            Random.insideUnitCircle * radiusList[index] + pointList[index];
    }

    private float GetSize()
    {
        var lv = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
        // x / 10 is integer division, so size drops 4% per ten stages: stage 25 gives 0.92 × base,
        // and calc(150) gives the 0.4 × base bound.
        System.Func<int, float> calc =
            (x) => (float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointSize * (
                1f - ((x / 10) * 0.04f ));
        return
            Calculation.Clamp(
                calc(lv)
                    + (float)SingletonResources<DataCenter>.Instance.ArtifactManager.WeakPointAreaModifier
                        * (float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointSize,
                calc(150),
                (float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointSize);
    }

    private float GetProbability()
    {
        // A value of 2 beats every Random.value roll, so the point shows at each check while the
        // skill modifier is positive.
        if ((float)SingletonResources<DataCenter>.Instance.ActiveSkillManager.WeakPointDamageModifier > 0)
        {
            return 2.0f;
        }

        // Falls 4% per ten stages, with bounds calc(200) = 0.2 × base and 0.8.
        var lv = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
        System.Func<int, float> calc =
            (x) => (float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointProbability * (
                1f - ((x / 10) * 0.04f));
        return
            Calculation.Clamp(
                calc(lv)
                    + (float)SingletonResources<DataCenter>.Instance.ArtifactManager.WeakPointFrequencyModifier
                    * (float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointProbability,
                calc(200),
                0.8f);
    }

    private float GetDuration()
    {
        var lv = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
        // Shortens 3% per ten stages; calc(200) gives 0.4 × base as the lower bound and 10 seconds
        // as the upper.
        System.Func<int, float> calc =
            (x) => (float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointDuration * (
                1f - ((x / 10) * 0.03f));

        return
            Calculation.Clamp(
                calc(lv),
                calc(200),
                10f);
    }

    private float GetSpeed()
    {
        var lv = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
        // Rises by 0.08 × base per five stages, so stages 0 to 4 give 0, below the 0.1 bound, and
        // stage 50 gives 0.8 × base before division by 1 plus the artifact modifier.
        System.Func<int, float> calc =
            (x) => (float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointSpeed
            * ((x / 5) * 0.08f);
        return
            Calculation.Clamp(
                calc(lv) / (1f + (float)SingletonResources<DataCenter>.Instance.ArtifactManager.WeakPointSpeedModifier),
                0.1f,
                calc(200));
    }



    private IEnumerator Generator(
        float bonus = 0f)
    {
        // Read once per run, with the bonus added after the clamp, so it can exceed 0.8 and stage
        // changes apply only after the next StartGenerate.
        float probability = GetProbability();
        probability += bonus;

        while (isGenerate)
        {
            // The first roll comes one second after starting.
            yield return
                new WaitForSeconds(1f);

            if (!weakPoint.IsShow
                && Random.value <= probability)
            {
                // Passing rolls are dropped while the basic tutorial is incomplete at step 4 or
                // earlier.
                if (TutorialController.IsCompleteBasicTutorial || TutorialController.Step > 4)
                {
                    GenerateWeakPoint();
                }
            }
        }
    }
}
