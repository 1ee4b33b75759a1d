/*
 * Popup for anti-addiction notices. AntiAddictionNotified spawns it under the application object
 * for any policy other than Adult, and Awake fills its text and wires the close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealNameDialog : PopupPanel
{
    public static void AntiAddictionNotified(YHApplication.AntiAddictionModel model)
    {
        if (model.antiAddictionPolicy != YHApplication.AntiAddictionPolicy.Adult)
        {
            Debug.Log("RealNameDialog: " + model.antiAddictionPolicy);
            YHUtils.Instantiate("UI/RealNameDialog", GameApplication.Instance.transform).AddComponent<RealNameDialog>();
        }
    }

    #region UNITY_DELEGATE

    protected override void Awake()
    {
        base.Awake();
        YHUtils.FindComponent<Text>(gameObject, "text").text = GameManager.GetText("@2020");
        YHUtils.FindComponent<CustomButton>(gameObject, "close").onClick = Close;
    }
    #endregion
}
