/*
 * Copies each entry's gradient into the color-over-lifetime module of every listed particle system
 * on every frame, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode] //makes it work in edit mode too!

public class particleColorChanger : MonoBehaviour
{

    [System.Serializable]
    public class colorChange
    {
        public string Name;
        public ParticleSystem[] colored_ParticleSystem;
        public Gradient customer_Gradient;
    }
    public colorChange[] colorChangeList;

    // Update is called once per frame
    void Update()
    {
        for (var x = 0; x < colorChangeList.Length; x++)
        {
            for (var i = 0; i < colorChangeList[x].colored_ParticleSystem.Length; i++)
            {
                // The module is a struct view onto the system, so setting color on this copy still
                // updates the particle system.
                var col = colorChangeList[x].colored_ParticleSystem[i].colorOverLifetime;
                col.color = colorChangeList[x].customer_Gradient;
            }
        }
    }
}
