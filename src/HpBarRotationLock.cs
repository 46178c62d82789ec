/*
 * Resets the hpBar world rotation to identity every LateUpdate, but only once something enables
 * the component, since Awake disables it.
 */
using UnityEngine;

public class HpBarRotationLock : MonoBehaviour {

    internal Transform hpBar;

    #region MonoBehaviour Methods
    public void Awake() {
        OwnAwake();
    }

    private void OwnAwake() {
        enabled = false;
    }

    public void LateUpdate() {
        OwnLateUpdate();
    }

    private void OwnLateUpdate() {
        hpBar.rotation = Quaternion.AngleAxis(0, Vector3.forward);
    }

    #endregion
}
