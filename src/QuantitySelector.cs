/*
 * Keeps a numeric quantity behind a TextMeshPro input field with decrease and increase buttons.
 * Every change goes through the field's text. The buttons and SetQuantity write the text, and the
 * field's change callback cuts it down to digits, parses it into CurrentQuantity and raises
 * QuantityChanged. The buttons step by one, five or ten depending on the inputs held, clamp to Min
 * and Max, and wrap from one end to the other.
 */
using System;
using System.Text.RegularExpressions;
using RensaTro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Baseline input field behaviour for repeated selection UI elements
public class QuantitySelector : MonoBehaviour
{
    /// <summary>
    /// The change callback does not clamp this value, so typed text can put it outside Min..Max,
    /// and an emptied field sets it to 0.
    /// </summary>
    public int CurrentQuantity { get; set; } = 1;
    [field: SerializeField] public int Max { get; set; } = 100;
    [field: SerializeField] public int Min { get; set; } = 1;

    private int shiftQuantity = 5;
    private int controlQuantity = 10;

    [SerializeField] private bool showZeroAsInfinity;

    [SerializeField] private Button _decreaseButton;
    [SerializeField] private TMP_InputField _quantity;
    [SerializeField] private Button _increaseButton;

    public event EventHandler<int> QuantityChanged;
    
    public void CallQuantityChanged()
    {
        QuantityChanged?.Invoke(this, CurrentQuantity);
    }

    void Awake()
    {
        // Set without notifying, so Awake raises no QuantityChanged, and the text matches the
        // default quantity of 1.
        _quantity.SetTextWithoutNotify("1");
        _quantity.onValueChanged.AddListener(ValueChanged);
        _decreaseButton.onClick.AddListener(Decrease);
        _increaseButton.onClick.AddListener(Increase);
    }

    private void ValueChanged(string newValue)
    {
        // Removes every non-digit, so minus signs and decimal points are dropped: "-3.5" becomes
        // "35".
        var asInt = Regex.Replace(newValue, "[^0-9]", string.Empty);

        if (newValue != asInt)
        {
            _quantity.SetTextWithoutNotify(asInt);
            newValue = asInt;
        }
        // A digit string too large for int makes int.Parse throw an OverflowException.
        CurrentQuantity = string.IsNullOrWhiteSpace(newValue) ? 0 : int.Parse(newValue);

        if (string.IsNullOrWhiteSpace(newValue))
        {
            // An emptied field is rewritten to "0" so its text matches the stored value.
            _quantity.SetTextWithoutNotify(CurrentQuantity.ToString());
        }

        CallQuantityChanged();
        // This runs after the event, so listeners receive 0 while the field goes on to show ∞.
        if (showZeroAsInfinity)
        {
            ShowZeroAsInfinity();
        }
    }

    public void ResetQuantity()
    {
        SetQuantity(1);
    }

    public void SetQuantity(int quantity)
    {
        // Assigning text rather than using SetTextWithoutNotify fires ValueChanged, which updates
        // CurrentQuantity and raises the event.
        _quantity.text = quantity.ToString();
    }

    void ShowZeroAsInfinity()
    {
        if (CurrentQuantity == 0)
        {
            _quantity.SetTextWithoutNotify("∞");
        }
    }
    
    private void Increase()
    {
        // Wraps around: pressing increase at Max sets the field to Min.
        if (CurrentQuantity == Max)
        {
            _quantity.text = Min.ToString();
            return;
        }
        
        int qty = 1;
        if (MonoSingleton<ControlsManager>.Instance.Get(InputAction.Repeat, InputActionType.Button))
        {
            // Starting from 1 the step is one less, so the results land on multiples: 1 + 4 = 5,
            // then 10, 15.
            if (CurrentQuantity == 1)
                qty = shiftQuantity - 1;
            else
                qty = shiftQuantity;
        }
        
        // Checked after Repeat, so when both inputs are held the step of ten wins.
        if (MonoSingleton<ControlsManager>.Instance.Get(InputAction.MultiSelect, InputActionType.Button))
        {
            if (CurrentQuantity == 1)
                qty = controlQuantity - 1;
            else
                qty = controlQuantity;
        }

        _quantity.text = (CurrentQuantity + qty > Max ? Max : CurrentQuantity + qty).ToString();
    }

    private void Decrease()
    {
        if (CurrentQuantity == Min)
        {
            _quantity.text = Max.ToString();
            return;
        }
        
        int qty = 1;
        if (MonoSingleton<ControlsManager>.Instance.Get(InputAction.Repeat, InputActionType.Button))
        {
            // This only runs when Min is below 1, because the wrap above returns first at Min. For
            // example, with Min 0 the step is 6, and 1 − 6 clamps to 0.
            if (CurrentQuantity == 1)
                qty = shiftQuantity + 1;
            else
                qty = shiftQuantity;
        }

        if (MonoSingleton<ControlsManager>.Instance.Get(InputAction.MultiSelect, InputActionType.Button))
        {
            if (CurrentQuantity == 1)
                qty = controlQuantity + 1;
            else
                qty = controlQuantity;
        }

        // Clamped to Min; for example, 7 − 10 with Min 1 gives 1.
        _quantity.text = (CurrentQuantity - qty < Min ? Min : CurrentQuantity - qty).ToString();
    }
}
