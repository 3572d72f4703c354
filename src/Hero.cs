/*
 * Shows a character built from head, body and weapon sprite parts and plays its attack and skill
 * animations. Awake moves every child sprite onto one sorting layer. Show reads three skin ids
 * from the data passed to SetHeroData, so SetHeroData must run first. PlayAttack starts an attack
 * only while idle and otherwise sets a flag. OnEndAttackAnimation uses that flag either to chain
 * one more attack or to return to idle.
 */
using UnityEngine;

public class Hero : MonoBehaviour 
{
    [SerializeField] private Animator animator;
    [SerializeField] private string   sortingLayerName;
    [SerializeField] private GameObject[] headGOs;
    [SerializeField] private GameObject[] bodyGOs;
    [SerializeField] private GameObject[] weaponGOs;
    /// <summary>
    /// isIdle says whether a new attack may start at once, and isAttack marks one queued attack for
    /// the next OnEndAttackAnimation call.
    /// </summary>
    private bool isIdle = true;
    private bool isAttack;
    /// <summary>
    /// These hashes are computed once per instance, so Play can take an int instead of looking up
    /// the state name each time.
    /// </summary>
    private int attackHash  = Animator.StringToHash("AttackAnimation");
    private int attack2Hash = Animator.StringToHash("Attack2Animation");
    private int skillHash   = Animator.StringToHash("SkillAnimation");
    private HeroData heroData;

    public void SetHeroData(HeroData data)
    {
        heroData = data;
    }
    public void Awake()
    {
        // Passing true also collects renderers on inactive children, so parts that a skin enables
        // later already sit on the right layer.
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);

        int heroLayerId = SortingLayer.NameToID(sortingLayerName);
        foreach(var renderer in renderers)
        {
            renderer.sortingLayerID = heroLayerId;
            renderer.sortingOrder   = 1;
        }
    }
    public void Show()
    {
        gameObject.SetActive(true);
        // heroData must be set, and each id must be a valid index into Skins.
        ApplySkin(SingletonResources<DataCenter>.Instance.SkinManager.Skins[heroData.HeadSkinId]);
        ApplySkin(SingletonResources<DataCenter>.Instance.SkinManager.Skins[heroData.BodySkinId]);
        ApplySkin(SingletonResources<DataCenter>.Instance.SkinManager.Skins[heroData.WeaponSkinId]);
    }
    public void PlayAttack()
    {
        if(isIdle)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("HeroAttack_0");
            isIdle = false;
            // Random.value above 0.7 picks the second attack about 30% of the time. Layer -1 with
            // time 0 restarts the state from its beginning. Update(0f) applies the new pose in the
            // same frame.
            animator.Play(Random.value > 0.7f ? attack2Hash : attackHash, -1, 0f);
            animator.Update(0f);
        }
        else
        {
            // No sound or animation plays here; the press is only queued, and several presses
            // during one attack still queue a single attack.
            isAttack = true;
        }
    }
    public void PlaySkill()
    {
        // A skill interrupts any attack and drops a queued one. Only OnEndSkillAnimation sets
        // isIdle back to true.
        isIdle   = false;
        isAttack = false;
        animator.Play(skillHash, -1, 0f);
        animator.Update(0f);
    }
    public void ApplySkin(int id)
    {
        Skin skin = SingletonResources<DataCenter>.Instance.SkinManager.Skins[id];
        ApplySkin(skin);
    }
    /// <summary>
    /// Each part array is matched by index with skinItems, which needs at least as many entries as
    /// that array. Skin 3 with sprite value 1 loads the asset "Skin_3_1" from the skins bundle.
    /// </summary>
    public void ApplySkin(Skin skin)
    {
        switch(skin.skinType)
        {
            case E_SkinType.Head :
                for(int i = 0; i < headGOs.Length; ++i)
                {
                    headGOs[i].SetActive(skin.skinItems[i].active);
                    headGOs[i].transform.localPosition = skin.skinItems[i].position;
                    headGOs[i].GetComponent<SpriteRenderer>().sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleSkins, $"Skin_{skin.skinId}_{skin.skinItems[i].sprite}");
                }
                break;
            case E_SkinType.Body :
                for(int i = 0; i < bodyGOs.Length; ++i)
                {
                    bodyGOs[i].SetActive(skin.skinItems[i].active);
                    bodyGOs[i].transform.localPosition = skin.skinItems[i].position;
                    bodyGOs[i].GetComponent<SpriteRenderer>().sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleSkins, $"Skin_{skin.skinId}_{skin.skinItems[i].sprite}");
                }
                break;
            case E_SkinType.Weapon :
                for(int i = 0; i < weaponGOs.Length; ++i)
                {
                    weaponGOs[i].SetActive(skin.skinItems[i].active);
                    weaponGOs[i].transform.localPosition = skin.skinItems[i].position;
                    weaponGOs[i].GetComponent<SpriteRenderer>().sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleSkins, $"Skin_{skin.skinId}_{skin.skinItems[i].sprite}");
                }
                break;
        }
    }
    /*------------------------
            Unity Events
    ------------------------*/
    public void OnEndAttackAnimation()
    {
        // A queued attack chains straight into the next clip. About 10% of the time it is the
        // second attack, with sound suffix 0 or 1 because the int Range excludes its upper bound.
        if(isAttack)
        {
            if(Random.value > 0.9f)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound($"HeroAttack_1_{Random.Range(0, 2)}");
                animator.Play(attack2Hash, -1, 0f);
                animator.Update(0f);
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("HeroAttack_0");
                animator.Play(attackHash, -1, 0f);
                animator.Update(0f);
            }
        }
        else
        {
            isIdle = true;
        }
        // Clearing the flag here means one queued press yields exactly one extra attack.
        isAttack = false;
    }
    public void OnEndSkillAnimation()
    {
        isIdle = true;
    }
}
