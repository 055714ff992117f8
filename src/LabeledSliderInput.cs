/*
 * Keeps a slider and a text input showing one value within [minValue, maxValue], and returns that
 * value through IField. Each control pushes its changes into the other.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LabeledSliderInput : MonoBehaviour, IField
{
    public Slider sliderElement;
    public InputField inputFieldElement;
    public Text labelElement;
    public string labelName;
    public float minValue;
    public float maxValue;

    public bool useWholeNumbers;

    private float value;

    /// <summary>
    /// Listeners and ranges are set in Awake, so the serialized min, max and whole-number options
    /// apply before the first interaction.
    /// </summary>
    void Awake()
    {
        sliderElement.onValueChanged.AddListener(OnSliderValueChanged);
        inputFieldElement.onEndEdit.AddListener(OnInputFieldEndEdit);

        // Initialize controls
        sliderElement.wholeNumbers = useWholeNumbers;
        sliderElement.minValue = minValue;
        sliderElement.maxValue = maxValue;

        if (useWholeNumbers)
            inputFieldElement.contentType = UnityEngine.UI.InputField.ContentType.IntegerNumber;

        else
            inputFieldElement.contentType = UnityEngine.UI.InputField.ContentType.DecimalNumber;

        labelElement.text = labelName;
    }

    void OnInputFieldEndEdit(string valueAsString)
    {
        value = 0f;
        // Text that fails to parse leaves value at 0, and the clamp then lifts it to the range.
        // Example: "abc" with minValue 1 gives 1.
        float.TryParse(valueAsString, out value);
        value = Mathf.Clamp(value, minValue, maxValue);
        // When this changes the slider, it also fires OnSliderValueChanged, which writes value and
        // the text again.
        sliderElement.value = value;
        inputFieldElement.enabled = false;
        inputFieldElement.text = value.ToString();
        inputFieldElement.enabled = true;

    }

    void OnSliderValueChanged(float sliderValue)
    {
        value = sliderValue;
        inputFieldElement.text = sliderValue.ToString();
    }

    void Update()
    {
    }

    public void SetValue(float amount) {
        value = amount;
        inputFieldElement.text = value.ToString();
        sliderElement.value = value;
    }

    public float GetValue() {
        return value;
    }
}
