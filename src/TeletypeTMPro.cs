/*
 * Reveals a TextMeshPro text a few characters at a time by raising maxVisibleCharacters from a
 * coroutine, playing an optional sound at each step. Update watches for text changes and starts
 * the coroutine when text is present. If skipping is allowed, it switches to fast reveal after a
 * button is pressed and released. When every character is shown it broadcasts MarkCompleted to an
 * optional target and stays finished until the text changes or the component is enabled again.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using System;
using TMPro;


[RequireComponent(typeof(TextMeshPro))]
public class TeletypeTMPro : MonoBehaviour
{
    public float CharactersPerSecond = 20;

    public float NewLineDelay = 1;

    public float InitialDelay;

    public bool AllowSkip = true;

    public int SkipCharsPerUpdate = 8;

    public GameObject CompletionNotifyTarget;

    public string TeletypeSoundName;


    TextMeshPro mTMProInstance;

    string mCurrentText = string.Empty;
    bool mStarted;
    bool mFinished;
    bool mSkipping;
    bool mAnyButtonTapped;

    // Things we need to wait to finish
    Coroutine mTeletypeCoroutine;


    // Use this for initialization
    void OnEnable()
    {
        mTMProInstance = GetComponent<TextMeshPro>();

        // Update compares against this captured text to detect a change, and the reveal starts
        // from zero characters.
        mCurrentText = mTMProInstance.text;

        mTMProInstance.maxVisibleCharacters = 0;

        mFinished = false;
    }

    private void OnDisable()
    {
        Reset();
    }

    /// <summary>
    /// Stops any running reveal and clears the start and skip state. It leaves mFinished and
    /// maxVisibleCharacters as they are, so a finished text stays fully shown.
    /// </summary>
    private void Reset()
    {
        if (mTeletypeCoroutine != null)
        {
            StopCoroutine(mTeletypeCoroutine);
            mTeletypeCoroutine = null;
        }

        mStarted = false;
        mSkipping = false;
        mAnyButtonTapped = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Reset if text has changed
        if (mTMProInstance.text.GetHashCode() != mCurrentText.GetHashCode())
        {
            mCurrentText = mTMProInstance.text;
            mTMProInstance.maxVisibleCharacters = 0;

            // Text changed, so allow teletype to finish again if already finished
            mFinished = false;

            Reset();
        }

        // Skip if already finished
        if (!mFinished)
        {
            // Check whether we can start
            if (!mStarted && mTMProInstance != null && !string.IsNullOrEmpty(mTMProInstance.text))
            {
                mTeletypeCoroutine = StartCoroutine(TeletypeSequence());
            }

            // Skipping begins on the first frame after a button has been pressed and then
            // released, not on the press itself.
            if(mStarted && AllowSkip && !mSkipping)
            {
                // Check if any button is pressed...  if so we're allowed to skip
                if(InControl.InputManager.ActiveDevice.AnyButton.IsPressed)
                {
                    mAnyButtonTapped = true;
                }
                else if(mAnyButtonTapped)
                {
                    // Any button re-tapped - start skipping now
                    mSkipping = true;
                }
            }
        }
    }

    
    IEnumerator TeletypeSequence()
    {
        mStarted = true;

        // Initial Delay
        float delayEndTime = Time.realtimeSinceStartup + InitialDelay;
        if (InitialDelay > 0)
        {
            while (!mSkipping && Time.realtimeSinceStartup < delayEndTime)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        
        // Add teletyped characters
        int currentVisible = 0;
        // At the default 20 characters per second, each step waits 0.05 seconds.
        float characterInterval = 1 * (1 / CharactersPerSecond);
        while (currentVisible < mTMProInstance.textInfo.characterCount)
        {
            short previousLineNumber = mTMProInstance.textInfo.characterInfo[currentVisible].lineNumber;

            // Skipping reveals SkipCharsPerUpdate characters per frame, 8 by default, capped at
            // the character count.
            currentVisible = Math.Min(currentVisible + (mSkipping ? SkipCharsPerUpdate : 1), mTMProInstance.textInfo.characterCount);
            mTMProInstance.maxVisibleCharacters = currentVisible;

            // Play sound
            if (!string.IsNullOrEmpty(TeletypeSoundName))
            {
                MasterAudio.PlaySound3DAndForget(TeletypeSoundName, transform);
            }

            bool trueNewLine = false;
            short newLineNumber;

            // A new-line pause happens only when the next hidden character is a '\n' that starts a
            // different line; wrapped lines use the normal interval.
            if (currentVisible < mTMProInstance.textInfo.characterInfo.Length)
            {
                newLineNumber = mTMProInstance.textInfo.characterInfo[currentVisible].lineNumber;
                if (newLineNumber != previousLineNumber && mTMProInstance.textInfo.characterInfo[currentVisible].character == '\n')
                {
                    trueNewLine = true;
                }
            }
            else
            {
                newLineNumber = previousLineNumber;
            }

            if (mSkipping)
            {
                yield return new WaitForEndOfFrame();
            }
            else if (previousLineNumber == newLineNumber || !trueNewLine)
            {
                yield return new WaitForSeconds(characterInterval);
            }
            else
            {
                // New line!
                delayEndTime = Time.realtimeSinceStartup + NewLineDelay;

                // Like the initial delay, this wait uses realtimeSinceStartup and ends early once
                // skipping begins.
                while (!mSkipping && Time.realtimeSinceStartup < delayEndTime)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        // Coroutine completed - clear reference
        mTeletypeCoroutine = null;

        Finish();
    }

    /// <summary>
    /// Runs only when the coroutine reaches its end; mFinished then stops Update from starting the
    /// coroutine again.
    /// </summary>
    void Finish()
    {
        // Notify the completion target
        if (CompletionNotifyTarget != null)
        {
            CompletionNotifyTarget.BroadcastMessage("MarkCompleted");
        }

        mFinished = true;

        Reset();
    }
}
