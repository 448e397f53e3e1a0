/*
 * Plays an experience bar sequence that is split into per-level segments. Init stores the segment
 * data and starts begain, or defers it to OnEnable if the object is inactive. begain sets mState
 * and the level for each segment, lets PlayAnimed set or animate the bar, waits for the animation,
 * then plays the exp-number or level-up effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExpAnimed : MonoBehaviour 
{
    /// <summary>
    /// Role of a segment: start sets the first value instantly, underway fills a whole level, end
    /// animates to the final value.
    /// </summary>
    private enum State
    {
        start = 1,
        underway,
        end
    }

    private const string CLIP_LEVEL_UP = "level_up";
    private const string CLIP_ADD_EXP = "add_exp";

    public UISlider slider;
    public Animation expNumber;
    public Animation levelUp;
    public AnimedProcessBar processBar;

    private bool delaySet;

    private State mState = State.start;
    private float mStartVal;
    private float mEndVal = 1.0f;

    private int mLevel = 0;
    private bool bFirst = false;
    /// <summary>
    /// Keyed by the strings "1" to "N"; each segment maps "1" to start exp, "2" to that level's max
    /// exp and "3" to the level, all as boxed doubles.
    /// </summary>
    private Dictionary<object, object> data;

    private bool bAudio_LevelUp;
    private bool bAudio_AddExp;

    private UILabel levelLabel;

    public void Init(Dictionary<object,object> map,bool bLevelUpAudio,bool bAddExpAudio,GameObject levelObj)
    {
        data = map;
        bAudio_LevelUp = bLevelUpAudio;
        bAudio_AddExp = bAddExpAudio;

        if(levelObj)
            levelLabel = levelObj.GetComponent<UILabel>();

        levelUp.gameObject.SetActive(false);
        expNumber.gameObject.SetActive(false);
        

        if (gameObject.activeInHierarchy)
        {
            bFirst = true;
            StartCoroutine(begain());
        }
        else
        {
            // Coroutines cannot start on an inactive object, so the sequence waits for OnEnable.
            delaySet = true ;
        }
    }
    void OnEnable()
    {
        if (delaySet)
        {
            StartCoroutine(begain());
            delaySet = false;
        }
    }
    IEnumerator begain()
    {

        for (int i = 1; i <= data.Count; i++)
        {
           
            // The map must hold every key from "1" to data.Count, and the direct (double) unboxing
            // throws if a value is another numeric type.
            Dictionary<object, object> segment = data[i.ToString()] as Dictionary<object, object>;
            double start = (double)segment["1"];
            double end = (double)segment["2"];
            double nowlevel = (double)segment["3"];

            mStartVal = (float)start;
            mEndVal = (float)end;
            mLevel = (int)nowlevel;
           
            // With three segments the states run start, underway, end; a single segment only gets
            // start, so the bar is set and never animated.
            if (i == 1)
            {
                mState = State.start;
            }
            else if (i == data.Count)
            {
                mState = State.end;
            }
            else
            {
                mState = State.underway;
            }

            StartCoroutine(PlayAnimed());
          

            if(levelLabel)
                levelLabel.text = "" + mLevel;

            // Waits for the bar's fill plus a 0.2 second margin before the follow-up effect.
            yield return new WaitForSeconds(processBar.GetWaitTime() + 0.2f);


            if (i == 1)
            {
                expNumber.gameObject.SetActive(true);                
                expNumber.Play();
               
            }
            else if (i != data.Count)
            {
                // A middle segment leaves the bar full, so it is reset to zero for the next level
                // before the level-up plays; the last segment gets no follow-up.
                slider.value = 0f;
                processBar.label.text = string.Format("{0}/{1}", 0, mEndVal);
                levelUp.gameObject.SetActive(true);                
                levelUp.Play();

                
                if (bAudio_LevelUp)
                {
                    AudioManager.CreateAndPlay(
                        CLIP_LEVEL_UP,
                        transform.position,
                        transform.rotation,
                        0f,
                        true);
                }
                
            }
            
        }
        StopCoroutine(begain());
    }
    IEnumerator PlayAnimed()
    {
        switch (mState)
        {
            case State.start:
                {
                    // Example: start 30, max 100 gives slider 0.3 and label "30/100", with no
                    // animation.
                    slider.value = mStartVal / mEndVal;
                    if (processBar.label)
                    {                        
                        processBar.label.text = string.Format("{0}/{1}", mStartVal, mEndVal);
                    }
                }
                break;
            case State.underway:
                {                    
                    // Fills to full, since a middle segment ends in a level-up.
                    processBar.setTargetValue(1.0f, mEndVal, "{0}/{1}");            
                
                    if (bAudio_AddExp)
                    {
                        AudioManager.CreateAndPlay(
                            CLIP_ADD_EXP,
                            transform.position,
                            transform.rotation,
                            0f,
                            true);
                    }
                    
                }
                break;
            case State.end:
                {                   
                    // Example: start 50 of max 300 animates to about 0.167.
                    processBar.setTargetValue(mStartVal / mEndVal, mEndVal, "{0}/{1}");
                    if (bAudio_AddExp)
                    {
                        AudioManager.CreateAndPlay(
                            CLIP_ADD_EXP,
                            transform.position,
                            transform.rotation,
                            0f,
                            true);
                    }
                }
                break;
        }
     
        yield return new WaitForSeconds(0.02f);
    }
}
