/*
 * Lets animation events destroy, pool-recycle or deactivate this GameObject, or forward an end
 * signal to onEndAnimation if it is set.
 */
using UnityEngine;

public class AnimationHelper : MonoBehaviour {

    public System.Action onEndAnimation;
    public void Destroy() {
        Destroy(this.gameObject);
    }

    public void ToTrash() {
        ObjectPool.Recycle(this.gameObject);
    }
    
    public void Deactivate() {
        this.gameObject.SetActive(false);
    }

    public void OnEndAnimation() {
        if(onEndAnimation != null) {
            onEndAnimation();
        }
    }
}
