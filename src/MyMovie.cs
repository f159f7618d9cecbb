using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Plays a folder of images as a movie by swapping the GUIContent frame image, at most one frame
/// per physics step.
/// </summary>
public class MyMovie : MonoBehaviour
{
    private WWW[] assets;

    public string movieName;
    private float duration;

    private int nbFrames;
    private bool isPlaying;
    public GUIContent frame = new GUIContent();
    private int currentFrameIndex;
    private bool stopSignal;

    private bool isLoaded;

    public float Duration
    {
        get
        {
            return duration;
        }
    }

    public bool IsPlaying
    {
        get
        {
            return isPlaying;
        }
    }

    public bool IsLoaded
    {
        get
        {
            return isLoaded;
        }
    }

    /// <summary>
    /// Method called at the beginning of the first frame.
    /// </summary>
    private void Start()
    {
        StartCoroutine(Load(movieName));
    }

    /// <summary>
    /// Load a movie.
    /// </summary>
    /// <param name="name">Name of the movie</param>
    /// <returns></returns>
    private IEnumerator Load(string name) {
        // Reads the PNG files in the folder named after the movie whose file name contains the
        // name; they play in the order of their names.
        string[] fileNames = Directory.GetFiles(Application.dataPath + "/" + name);
        Array.Sort(fileNames, StringComparer.Ordinal);

        int[] selectedIndex = new int[fileNames.Length];
        selectedIndex.Initialize();
        int cntIndex = 0;

        for (int i = 0; i < fileNames.Length; i++)
        {
            if (Path.GetFileName(fileNames[i]).Contains(name) && fileNames[i].EndsWith(".png"))
            {
                selectedIndex[cntIndex++] = i;
            }
        }

        assets = new WWW[cntIndex];

        for (int i = 0; i < cntIndex; i++)
        {
            string fileName = fileNames[selectedIndex[i]];
            fileName = fileName.Replace("\\", "/"); //URL only accept '/' as a file separator.
            WWW www = new WWW("file://" + fileName);
            while (!www.isDone)
            {
                // Frames load one by one; IsLoaded stays false until all are in.
                yield return new WaitForEndOfFrame();
            }

            assets[i] = www;
        }

        nbFrames = cntIndex;
        // One frame a physics step; 300 frames give a 6 s Duration at 0.02 s a step.
        duration = cntIndex * Time.fixedDeltaTime;

        // An empty folder leaves assets empty and this indexing throws, so IsLoaded never becomes
        // true.
        frame.image = assets[currentFrameIndex].texture;

        isLoaded = true;
    }

    public void Play()
    {
        // Set before the coroutine starts, as it runs its first step at once and may end there.
        stopSignal = false;
        isPlaying = true;

        StartCoroutine(SwitchFrames());
    }

    public void Stop()
    {
        stopSignal = true;
    }

    private IEnumerator SwitchFrames()
    {
        while (currentFrameIndex < nbFrames - 1)
        {
            // Destroys the texture of the shown frame before moving on, so the texture still kept
            // in assets for that frame is gone after one play.
            DestroyImmediate(frame.image);
            frame.image = assets[++currentFrameIndex].texture;

            // On stop, goes back to the first frame and clears the signal so the next Play runs.
            if (stopSignal)
            {
                currentFrameIndex = 0;
                frame.image = assets[currentFrameIndex].texture;
                stopSignal = false;
                break;
            }

            // Steps on the physics rate, which Duration follows.
            yield return new WaitForFixedUpdate();
        }

        // Reaching the last frame also rewinds, so the next Play starts at the beginning.
        if (currentFrameIndex == nbFrames - 1)
        {
            currentFrameIndex = 0;
            frame.image = assets[currentFrameIndex].texture;
        }

        isPlaying = false;
    }
}
