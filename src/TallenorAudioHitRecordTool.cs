/*
 * Records and replays tap timings against this object's AudioSource. StartRecord plays the clip
 * while Update stores the time since start of each H or L key press in hitList. ShowRecord replays
 * the clip and spawns a labelled button as each recorded time passes. SaveRecord writes hitList as
 * JSON to StreamingAssets and keeps the previous file as a .back copy; LoadRecord reads it back
 * into hitList.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using System.IO;

public class TallenorAudioHitRecordTool : MonoBehaviour
{

    private AudioSource audioSource;

    public GameObject buttonPrefab;

    public GameObject buttonParent;

    private TallenorAudioHitData hitData;

    private string filePath = "SoundHitConfig.json";
    private bool playMusic;

    private float startTime;

    /// <summary>
    /// Seconds since playback started, appended in time order while recording.
    /// </summary>
    public List<float> hitList = new List<float>();

    private int createNum;

    // Use this for initialization
    void Start()
    {

        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {

        if (playMusic)
        {
            if (Input.GetKeyDown(KeyCode.H) || Input.GetKeyDown(KeyCode.L))
            {
                // Time is measured from the start of StartRecord, not from the audio's own
                // playback position.
                float pHitTime = Time.time - startTime;
                hitList.Add(pHitTime);
                Debug.LogError("Hit time " + (pHitTime));
            }
        }
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 60), "StartMusic"))
        {
            StartCoroutine(StartRecord());
        }
        // Replay is refused while a recording is playing.
        if (GUI.Button(new Rect(0, 70, 100, 60), "ShowRecord") && playMusic == false)
        {
            StartCoroutine(ShowRecord());
        }
        if (GUI.Button(new Rect(110, 0, 100, 60), "SaveRecord"))
        {
            SaveRecord();
        }

        if (GUI.Button(new Rect(110, 70, 100, 60), "LoadRecord"))
        {
            LoadRecord();
        }
    }

    IEnumerator StartRecord()
    {
        // Starting a recording discards the current hitList.
        hitList = new List<float>();
        hitData = new TallenorAudioHitData();
        startTime = Time.time;
        playMusic = true;
        audioSource.Play();
        // Polls once per frame until the clip ends, then stops recording keys.
        while (audioSource.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        playMusic = false;
        Debug.LogError("total time " + (Time.time - startTime));
    }

    IEnumerator ShowRecord()
    {
        float pTime = Time.time;
        // Works on a copy, so hitList stays intact for saving.
        List<float> pRecordTimeList = new List<float>(hitList);
        audioSource.Play();
        while (audioSource.isPlaying)
        {
            float pTimeUse = Time.time - pTime;
            for (int i = 0; i < pRecordTimeList.Count; i++)
            {
                // Stops at the first time still in the future, so this depends on times being in
                // ascending order; each due entry is removed, and i-- keeps the index at the
                // front.
                if (pRecordTimeList[i] - pTimeUse > 0)
                {
                    break;
                }
                CreateButton(pRecordTimeList[i] + "");
                pRecordTimeList.RemoveAt(i);
                i--;
            }
            yield return new WaitForEndOfFrame();
        }
        Debug.LogError("Record total time " + (Time.time - pTime));
    }

    private void CreateButton(string pTime)
    {
        // createNum cycles from 0 to 10, giving eleven x slots from -600 to 500 in steps of 110;
        // each button is destroyed after one second.
        if (createNum > 10)
        {
            createNum = 0;
        }
        GameObject pObj = Instantiate(buttonPrefab);
        pObj.transform.SetParent(buttonParent.transform);
        pObj.transform.localPosition = Vector3.right * (-600 + 110 * createNum);
        pObj.transform.localScale = Vector3.one;
        pObj.transform.localEulerAngles = Vector3.zero;
        pObj.GetComponentInChildren<Text>().text = pTime;
        Destroy(pObj, 1);
        createNum++;
    }

    private void SaveRecord()
    {
        hitData = new TallenorAudioHitData();
        hitData.hitTimeList = hitList;
        string pPath = Application.streamingAssetsPath + "/" + filePath;
        // An existing file becomes the .back copy; any older .back is deleted first because
        // File.Move throws when the destination exists.
        if (File.Exists(pPath))
        {
            if (File.Exists(pPath + ".back"))
            {
                File.Delete(pPath + ".back");
            }
            File.Move(pPath, pPath + ".back");
        }
        string pJsonStr = JsonMapper.ToJson(hitData);
        File.WriteAllText(pPath, pJsonStr);
    }

    private void LoadRecord()
    {
        string pPath = Application.streamingAssetsPath + "/" + filePath;
        // A missing file leaves hitList unchanged.
        if (!File.Exists(pPath))
        {
            return;
        }
        string pJsonStr = File.ReadAllText(pPath);
        hitData = JsonMapper.ToObject<TallenorAudioHitData>(pJsonStr);
        hitList = hitData.hitTimeList;
        Debug.LogError("Load record " + hitData.hitTimeList.Count);
    }

}

/// <summary>
/// JSON shape of the saved record: a single list of hit times in seconds.
/// </summary>
public class TallenorAudioHitData
{
    public List<float> hitTimeList = new List<float>();
}
