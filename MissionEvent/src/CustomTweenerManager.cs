/*
 * Animates UI Text labels with coroutines. One animation reveals rich text a character at a time,
 * and the other counts from the label's current number to a target integer. Each Execute method
 * stops whatever this manager was running on the same Text, starts a coroutine and records it in a
 * dictionary keyed by that Text. Two shared flags mark whether any text or numeric animation is
 * running; they are not kept per target, so stopping one label clears both flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class CustomTweenerManager : Singleton<CustomTweenerManager>
{
    [SerializeField]
    private float interTextDuration = 0.01f;

    //Animation execution control.
    private bool textAnimationInExecution;
    private bool numericAnimationInExecution;

    //Executing animations.
    private Dictionary<Text, Coroutine> _textAnimations = new Dictionary<Text, Coroutine>();

    public void StopAnimations(Text target)
    {
        if (_textAnimations.ContainsKey(target))
        {
            if (_textAnimations[target] != null)
                StopCoroutine(_textAnimations[target]);

            _textAnimations.Remove(target);
        }

        numericAnimationInExecution = false;
        textAnimationInExecution = false;
    }

    /// <summary>
    /// The target argument is not consulted; the result reflects the shared flags for all labels.
    /// </summary>
    public bool HasAnimationInExecution(Text target)
    {
        return textAnimationInExecution || numericAnimationInExecution;
    }

    public void StopAllAnimations()
    {
        foreach (KeyValuePair<Text, Coroutine> animation in _textAnimations)
        {
            StopCoroutine(animation.Value);
        }

        _textAnimations.Clear();

        numericAnimationInExecution = false;
        textAnimationInExecution = false;
    }

    public void ExecuteTextSkip(Text target, string finalText)
    {
        StopAnimations(target);
        target.text = finalText;
    }

    public void ExecuteTextAnimation(Text target, string targetText, float duration)
    {
        // A non-positive duration logs an error and returns before anything is stopped, so an
        // earlier animation on the target keeps running.
        if (duration <= 0)
        {
            GameLog.LogError("Animations cannot have duration 0!");
            return;
        }

        StopAnimations(target);

        Coroutine animationCoroutine = StartCoroutine(StringTextAnimation(target, targetText, duration));
        _textAnimations.Add(target, animationCoroutine);
    }

    public void ExecuteNumericTextAnimation(Text target, int targetText, float duration, float delay = 0f)
    {
        if (duration <= 0)
        {
            GameLog.LogError("Animations cannot have duration 0!");
            return;
        }

        StopAnimations(target);

        Coroutine animationCoroutine = StartCoroutine(NumericTextAnimation(target, targetText, duration, delay));
        _textAnimations.Add(target, animationCoroutine);
    }


    public static string StripTags(string input)
    {
        // The lazy pattern removes each tag separately, so "<b>Hi</b>" becomes "Hi" rather than an
        // empty string.
        return Regex.Replace(input, "<.*?>", string.Empty);
    }

    private IEnumerator StringTextAnimation(Text target, string targetString, float duration)
    {
        textAnimationInExecution = true;

        target.text = "<color=#FFFFFF00>" + targetString + "</color>";

        bool inTag = false;
        bool isTagged = false;

        // Each visible character waits this fixed interval, so the reveal time grows with the
        // count of visible characters.
        float waitInterval = interTextDuration;

        for (int i = 0; i < targetString.Length; i++)
        {
            if (targetString[i] == '<')
            {
                inTag = true;
            }
            else if (targetString[i] == '>')
            {
                inTag = false;
                // Each '>' flips the flag, so it is true after an opening tag and false again
                // after the closing one; while true, the prefix gets a closing color tag appended.
                isTagged = !isTagged;
            }

            else if (!inTag)
            {
                // The prefix excludes character i, so for "Hi" the frames show "" and then "H";
                // the last character appears only through the assignment after the loop.
                string normalSubString = targetString.Substring(0, i);
                if (isTagged)
                {
                    normalSubString += "</color>";
                }

                string stringToShow = normalSubString;
                // The remainder is stripped of tags and drawn fully transparent, so hidden
                // characters still take up their layout space.
                string stringToHide = "<color=#FFFFFF00>" + StripTags(targetString.Substring(i, targetString.Length - i)) + "</color>";

                // The label may be destroyed while the coroutine waits between characters.
                if (target == null)
                {
                    break;
                }

                target.text = stringToShow + stringToHide;

                yield return new WaitForSeconds(waitInterval);
            }
        }

        if (target != null)
        {
            target.text = targetString;
        }

        textAnimationInExecution = false;
    }

    private IEnumerator NumericTextAnimation(Text target, int targetAmount, float duration, float delay)
    {
        numericAnimationInExecution = true;

        // Every non-digit is dropped, so a sign and separators are lost: "1,250" parses as 1250
        // and "-5" as 5; a label without digits starts from 0.
        int currentAmount;
        int.TryParse(Regex.Replace(target.text, "[^0-9]", string.Empty), out currentAmount);

        yield return new WaitForSeconds(delay);

        float currentIncrement = 0f;

        // Progress grows by deltaTime/duration each frame. At 60 fps with a duration of 0.5 that
        // is about 0.033, or roughly 30 frames. Passing 1 ends the loop, and the exact target is
        // written afterwards.
        while (currentIncrement <= 1)
        {
            int newAmount = Constants.RoundToClosestInt(Mathf.Lerp(currentAmount, targetAmount, currentIncrement));

            if (target == null)
            {
                break;
            }

            target.text = Constants.GetCultureLocalizedAmount(newAmount);

            currentIncrement += Time.deltaTime / duration;

            yield return null;
        }

        if (target != null)
        {
            target.text = Constants.GetCultureLocalizedAmount(targetAmount);
        }

        numericAnimationInExecution = false;
    }
}
