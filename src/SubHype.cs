using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

/// <summary>
/// Fills the slider step by step, then shows the name, or with chatCount a number that counts up
/// every third frame, with a pulsing bloom.
/// </summary>
public class SubHype : MonoBehaviour {

    public string subName;
    public PostProcessingProfile postProcessingBehaviour;
    public Text txtName;
    public Text txtHeader;
    public Slider slider;
    public float sliderSpeed;
    public bool chatCount;

    private int chatToepps = 0;

    private void Start () {
        txtName.enabled = false;
        slider.value = 0f;
        txtName.text = subName;
        // Bloom settings are a copied struct, so they must be written back to take effect; this
        // edits the shared profile asset.
        var settings = postProcessingBehaviour.bloom.settings;
        settings.bloom.intensity = 0f;
        postProcessingBehaviour.bloom.settings = settings;
        if(chatCount) {
            txtHeader.text = "GEILE TÖPPEN IM CHAT";
        }
    }

    private void Update () {
        if(slider.value < 1f) {
            slider.value += sliderSpeed;
        } else {
            // While counting, every third frame only writes the next number and returns; on the
            // other frames the text is shown and the bloom pulses.
            if(chatCount && Time.frameCount % 3 ==0) {
                txtName.text = string.Empty + (chatToepps++);
                return;
            }

            txtName.enabled = true;
            var settings = postProcessingBehaviour.bloom.settings;
            // Pulses intensity between 0 and 0.1 following frame count.
            settings.bloom.intensity = Mathf.Abs(Mathf.Sin(Time.frameCount*0.1f)) * 0.1f;
            postProcessingBehaviour.bloom.settings = settings;
        }

    }
}
