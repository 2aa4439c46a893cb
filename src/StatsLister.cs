/*
 * Shows a live on-screen readout of the parent's PlayerMovement state. Each frame, Update passes
 * one string per stat to UpdateText, which fills TextMeshPro labels in call order. LateUpdate then
 * creates any missing labels and resets the counter, so the first frame only counts calls.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class StatsLister : MonoBehaviour
{

    PlayerMovement player;

    // Start is called before the first frame update
    void Start()
    {
        this.player = GetComponentInParent<PlayerMovement>();
    }

    List<TMP_Text> textStats = new List<TMP_Text>();
    /// <summary>
    /// Index of the label the next UpdateText call writes, raised before use; LateUpdate resets it
    /// to -1 so each frame's first call lands on index 0.
    /// </summary>
    int timesCalled = 0;
    // Update is called once per frame
    void Update()
    {
        UpdateText(Mathf.Abs(player.Speed.x).ToString("n2") + " m /s");
        UpdateText("y speed " + player.Speed.y.ToString("n2"));
        UpdateText(player.IsAccel ? "Accel" : "Deccel" );

        UpdateText("Grounded: " + player.OnGround.ToString());
        UpdateText("On Slope: " + player.OnSlope.ToString());
        UpdateText("is Sliding: " + player.IsSliding.ToString());
       
        UpdateText("vec " + player.SlopeAngle.ToString());

        UpdateText("Jumps: " + player.JumpsAvailable.ToString());
        UpdateText("OnWall: " + player.OnWall.ToString());

    }

    void UpdateText(string text)
    {
        timesCalled++;
        if (timesCalled >= textStats.Count)
            return;


        textStats[timesCalled].text = text;
        

    }


    private void LateUpdate()
    {
        if (timesCalled >= textStats.Count)
        {
            // Number of calls that found no label; on the first frame, nine calls leave
            // timesCalled at 9 with no labels, so nine are created.
            int pass = timesCalled - textStats.Count;

            for (int i = 0; i < pass; i++)
            {
                GameObject newStat = new GameObject("stat");
                newStat.transform.SetParent(this.transform);
                newStat.transform.localScale = Vector3.one;
                TextMeshProUGUI textmesh = newStat.AddComponent<TextMeshProUGUI>();
                textmesh.fontSize = 25;

                textStats.Add(textmesh);
            }
           
        }

        timesCalled = -1; // prep for next frame
    }


}
