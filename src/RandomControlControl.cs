/*
 * Plays random pose animations on an idle character and drives a phone prop alongside it. Update
 * hides the phone mesh while the phone Animator is in its default state. While CanRandomAnim is
 * true, Update also counts time spent in Idle until a random 5-15 s threshold, and then RandomWave
 * sets a blend value and the Pose trigger. Setting CanRandomAnim to false sends both Animators the
 * PhoneOut trigger after a short delay; setting it to true sends PhoneIn.
 */
using UnityEngine;
using System.Collections;

public class RandomControlControl : MonoBehaviour
{
    public Animator mAnimator;
    float currentTime;
    float randomTime;
    float blendValue;
    GameObject Phone;
    Animator mPhoneAnim = null;
    public bool needPhone = false;
    bool mCanRandomAnim = false;

    public Animator PhoneAnim
    {
        get
        {
            // Each read calls initPhone, so the first access, normally from Update, loads the
            // phone prefab and attaches it through CCTool.AddChild.
            initPhone();
            return mPhoneAnim;
        }
    }

    public bool CanRandomAnim
    {
        get
        {
            return mCanRandomAnim;
        }
        set
        {
            mCanRandomAnim = value;
            if (!mCanRandomAnim)
            {
                Playidle();
            }
            else
            {
                PlayPhoneIn();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        if (mAnimator == null)
        {
            mAnimator = gameObject.GetComponent<Animator>();
        }

        if (mAnimator == null)
        {
            // Without an Animator the component removes itself, since every animation path below
            // uses mAnimator.
            Destroy(this);
        }

        randomTime = Random.Range(5f, 15f);
    }

    // Update is called once per frame
    void Update()
    {
        if (PhoneAnim != null)
        {
            if (PhoneAnim.GetCurrentAnimatorStateInfo(0).IsName("default"))
            {
                Phone.GetComponent<MeshRenderer>().enabled = false;
            }
            else
            {
                Phone.GetComponent<MeshRenderer>().enabled = true;
            }
        }
        
        // Phone visibility above is updated even while random poses are off.
        if(!mCanRandomAnim)
        {
            return;
        }

        if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            if (currentTime < randomTime)
            {
                currentTime += Time.deltaTime;
            }
            else
            {
                RandomWave();
            }
        }
    }

    void RandomWave()
    {
        // Random.Range with ints excludes the upper bound, so the result is 0-5 and the default
        // case is not reached; Blend gets the same number.
        int random = Random.Range(0, 6);
        switch (random)
        {
            case 0:
                blendValue = 0f;
                break;
            case 1:
                blendValue = 1f;
                break;
            case 2:
                blendValue = 2f;
                break;
            case 3:
                blendValue = 3f;
                break;
            case 4:
                blendValue = 4f;
                break;
            case 5:
                blendValue = 5f;
                break;
            default:
                break;
        }

        mAnimator.SetFloat("Blend", blendValue);
        mAnimator.SetTrigger("Pose");
        currentTime = 0;

        randomTime = Random.Range(5f, 15f);
    }

    public void ClickAnim()
    {
        // Restarting the count delays the next random pose by another full randomTime.
        currentTime = 0;
    }

    public void Playidle()
    {
        Debug.LogWarning("-----------idle " + gameObject.activeInHierarchy);
        if (!gameObject.activeInHierarchy)
        {
            // StartCoroutine cannot run on an inactive object, so the idle transition is skipped
            // in that case.
            return;
        }

        StartCoroutine(palyIdelDelay());
    }

	IEnumerator palyIdelDelay()
	{
		// Waits four frames before switching; clearing Pose and PhoneIn first keeps a pending
		// trigger from firing after PhoneOut.
		yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        mAnimator.ResetTrigger("Pose");
		mAnimator.ResetTrigger("PhoneIn");
		mAnimator.SetTrigger("PhoneOut");
		PhoneAnim.ResetTrigger("PhoneIn");
		PhoneAnim.SetTrigger("PhoneOut");
    }

	void OnDestroy()
    {
        if (Phone != null)
        {
            Destroy(Phone);
        }
    }

    public void PlayPhoneIn()
    {
        mAnimator.SetTrigger("PhoneIn");
        mAnimator.ResetTrigger("PhoneOut");
        PhoneAnim.SetTrigger("PhoneIn");
        PhoneAnim.ResetTrigger("PhoneOut");
    }

    public void ShowPose()
    {
        if (!mAnimator.GetCurrentAnimatorStateInfo(0).IsName("Pose"))
        {
            RandomWave();
        }
        else
        {
            mAnimator.Play("Pose", 0, 0);
        }
    }

    void initPhone()
    {
        // Returns early once both the phone object and its Animator exist, so the prefab is loaded
        // only once.
        if (Phone != null && mPhoneAnim != null)
        {
            return;
        }

        Phone = CCTool.AddChild(gameObject,Resources.Load("MainScene/phone") as GameObject);
        mPhoneAnim = Phone.GetComponent<Animator>();
    }
}
