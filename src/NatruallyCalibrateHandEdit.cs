/*
 * Hold-to-repeat buttons that change the calibration value in CalibratePref by 0.005 per step and
 * show it in a Text. A press applies one step at once and, after a 0.2 delay, starts a repeater on
 * a temporary BlankBehaviour that keeps stepping until release. Release stops both and restarts
 * play through NaturallyCalibrateController.i.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
 
public class NatruallyCalibrateHandEdit : MonoBehaviour {
    public Text text;
    public UnityEvent OnCalibrateChange = new UnityEvent();
 
    private BlankBehaviour CalibrateAction;
 
 
    private void OnEnable() {
        UpdateUI();
    }
 
    public void AddCalibrate(float add) {
        CalibratePref.Calibrate += add;
        UpdateUI();
    }
 
    public void AddDown() {
        // Removes any repeater or pending delay left from an earlier press so two holds never stack
        // their increments.
        StopAllCoroutines();
        // The repeater runs on its own component, where StopAllCoroutines on this one cannot reach
        // it, so that component must be destroyed.
        Destroy(CalibrateAction);
        AddCalibrate(0.005f);
        StartCoroutine(FuncGO.delayCoroutine(() => {
            CalibrateAction = gameObject.AddComponent<BlankBehaviour>();
            CalibrateAction.StartCoroutine(FuncGO.repeatCoroutine(() => {
                AddCalibrate(0.005f);
            }, 0, 0.05f));
        }, 0.2f));
    }
 
    public void AddUp() {
        StopAllCoroutines();
        Destroy(CalibrateAction);
        // Restarts the calibration track once the value has stopped changing, so the next run uses
        // it.
        NaturallyCalibrateController.i.Play();
    }
 
    public void MinusDown() {
        StopAllCoroutines();
        Destroy(CalibrateAction);
        AddCalibrate(-0.005f);
        StartCoroutine(FuncGO.delayCoroutine(() => {
            CalibrateAction = gameObject.AddComponent<BlankBehaviour>();
            CalibrateAction.StartCoroutine(FuncGO.repeatCoroutine(() => {
                AddCalibrate(-0.005f);
            }, 0, 0.05f));
        }, 0.2f));
    }
 
    public void MinusUp() {
        StopAllCoroutines();
        Destroy(CalibrateAction);
        NaturallyCalibrateController.i.Play();
    }
 
    public void OpenTool() {
        SceneSwitch.CalibrateTool();
    }
 
    private void UpdateUI() {
        text.text = CalibratePref.Calibrate.ToString();
    }
}
