using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
/// <summary>
/// Shows a three-digit problem written as words and checks the digits the player types. Success and
/// cancel are reported through the static events, whose listeners are dropped after either one
/// fires.
/// </summary>
public class AgeGatePopUp : MonoBehaviour
{
    public Text problemText; // the text to display the math problem
    public Text inputText; // the text to display the number currently typed in
    public Color defaultColor; // the default text color
    public Color rightColor; // the color to flash if the user typed in the right answer
    public Color wrongColor; // the color to flash if the user typed in the worng answer
    bool toClear = false;
    float timeChangedColor;
    string[] names = new string[]
    {
        "0","1","2","3","4","5","6","7","8","9"
    };

    /// <summary>
    /// called when the user completes the math problem succesfuly
    /// </summary>
    public static UnityEvent ageGatePositive = new UnityEvent();

    /// <summary>
    /// called when the user press the X button
    /// </summary>
    public static UnityEvent ageGateNegative = new UnityEvent();

    /// <summary>
    /// holds the right answer for the current math problem
    /// </summary>
    [HideInInspector]
    public string rightAnswer = string.Empty;

    public string descSeparator = ", ";
    public string descEnd = ".";
    Color lerpColor = Color.white;
    public void Awake()
    {
        // set the default color on awake
        inputText.color = defaultColor;

        // issue a math problem
        SetProblem();
    }

    /// <summary>
    /// handles the button key presses
    /// </summary>
    /// <param name="number"></param>
    public void KeyPress(int number)
    {
        // A flash from the last submit is still pending. Clearing now and cancelling the delayed
        // Clear keeps it from wiping the digit typed next.
        if (toClear)
        {
            CancelInvoke("Clear");
            Clear();
        }

        // Digits are shown two spaces apart, so spaces are stripped to count the typed digits.
        string newText = inputText.text.Replace(" ", string.Empty);

        // add number
        if (newText.Length == 0)
        {
            inputText.text += number.ToString("0");
        }
        else
        {
            // Digits beyond the answer length are dropped.
            if (newText.Length < rightAnswer.Length)
            {
                inputText.text += "  " + number.ToString("0");
            }
        }

        inputText.color = defaultColor;

        // check the age by sending number
        newText = inputText.text.Replace(" ", string.Empty);
        // Submits by itself once as many digits as the answer are typed, e.g. three for "047".
        if (newText.Length >= rightAnswer.Length)
        {
            OnSubmit();
        }
    }

    #region SUBMIT
    public void OnSubmit()
    {
        string newText = inputText.text.Replace(" ", string.Empty);

        if (newText == rightAnswer)
        {
            lerpColor = rightColor;
            // A right answer fires Finish after 1 s, while Clear still runs at 0.5 s in both
            // cases.
            Invoke("Finish", 1f);
        }
        else
        {
            lerpColor = wrongColor;
        }

        timeChangedColor = Time.time;

        inputText.color = lerpColor;
        toClear = true;

        Invoke("Clear", 0.5f);
    }

    /// <summary>
    /// clear the number text
    /// </summary>
    public void Clear()
    {
        inputText.text = string.Empty;
        toClear = false;
    }

    public void Finish()
    {
        ageGatePositive.Invoke();
        // Listeners are removed after firing, so the next gate starts with none from this one.
        ageGatePositive.RemoveAllListeners();
        ageGateNegative.RemoveAllListeners();
    }

    public void Cancel()
    {
        ageGateNegative.Invoke();
        ageGatePositive.RemoveAllListeners();
        ageGateNegative.RemoveAllListeners();
    }
    #endregion SUBMIT

    // redundancy
    void OnDisable()
    {
        Clear();
        ageGatePositive.RemoveAllListeners();
        ageGateNegative.RemoveAllListeners();
    }

    void Update()
    {
        if (inputText.color != defaultColor)
        {
            // The factor 2 makes the flash fade back to the default colour in half a second.
            inputText.color = Color.Lerp(lerpColor, defaultColor, (Time.time - timeChangedColor) * 2f);
        }
    }

    void SetProblem()
    {
        // generate a random math problem
        int[] n = new int[3];
        // The upper bound of the integer Range is exclusive, so each digit is 0 to 9 and always
        // indexes names. Leading zeros are kept, e.g. 0, 4, 7 gives "047".
        n[0] = Random.Range(0, 10);
        n[1] = Random.Range(0, 10);
        n[2] = Random.Range(0, 10);

        string[] nS = new string[3];
        nS[0] = n[0].ToString("0");
        nS[1] = n[1].ToString("0");
        nS[2] = n[2].ToString("0");

        // set it as the right answer
        rightAnswer = string.Join(string.Empty, nS);

        string desc = LanguageManager.GetWord(0, names[n[0]]) + descSeparator + LanguageManager.GetWord(0, names[n[1]]) + descSeparator + LanguageManager.GetWord(0, names[n[2]]) + descEnd;

        // set problem text
        problemText.text = desc;

        // clear input text
        inputText.text = string.Empty;
    }
}
