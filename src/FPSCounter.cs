/*
 * Shows a smoothed frame time and frame rate in a UI Text, refreshed every UpdateFrequency
 * seconds. Update folds each frame's time into an exponential average, and countfps formats it and
 * tints the text from a gradient sampled at fps / 60.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    [SerializeField]
    private float UpdateFrequency = 1.0f;

    [SerializeField]
    private Text _text;
    [SerializeField]
    private Gradient _colors;

    private float timer = 0.0f;
    private float deltaTime = 0.0f;

    void countfps()
    {
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        _text.text = text;
        Color evaluatedColor = _colors.Evaluate(fps / 60.0f);
        _text.color = evaluatedColor;
    }

    void Update()
    {
        timer += Time.deltaTime;

        // Moves 10% of the way toward the latest frame time. Starting from 0, a steady 0.033 s
        // frame gives 0.0033 after one frame, and after about 30 frames the average is within 5%
        // of 0.033.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        if (timer >= UpdateFrequency)
        {
            timer = 0.0f;
            countfps();
        }
    }
}
