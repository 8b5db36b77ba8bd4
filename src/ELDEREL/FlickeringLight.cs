/*
 * Dims and restores a Light on random timers so it flickers, and tints the parent's renderer to
 * match. Start records the full intensity and leaves about 15 percent of lights dark. Update
 * counts down each cycle, ramping intensity by 90 per second between zero and that full value, and
 * maps the result to a gray level.
 */
using UnityEngine;

namespace ELDEREL
{
    /// <summary>
    /// Creates a flickering light effect that's
    /// often seen in horror games.
    /// </summary>
    public class FlickeringLight : MonoBehaviour
    {
        private float initialIntensity;
        /// <summary>
        /// Seconds left in the current cycle; once it is at or below timeOff, the light dims for
        /// the rest of the cycle.
        /// </summary>
        private float counter;
        private float timeOff;

        #region unity functions
        private void Start()
        {
            initialIntensity = GetComponent<Light>().intensity;

            // switch off some of the lights at random.
            if (Random.Range(0, 100) < 15)
            {
                GetComponent<Light>().enabled = false;
                GetComponent<Light>().intensity = 0.0f;
            }
        }

        void Update()
        {
            if (GetComponent<Light>().enabled)
            {
                if (counter <= timeOff)
                {
                    GetComponent<Light>().intensity -= 90.0f * Time.deltaTime;
                }
                else
                {
                    GetComponent<Light>().intensity += 90.0f * Time.deltaTime;
                }

                if (GetComponent<Light>().intensity <= 0)
                {
                    GetComponent<Light>().intensity = 0;
                }

                if (GetComponent<Light>().intensity >= initialIntensity)
                {
                    GetComponent<Light>().intensity = initialIntensity;
                }

                // Each new cycle lasts up to 2 seconds. For example, timeOff 0.3 and counter 1.2
                // brighten for about 0.9 seconds, then dim for 0.3.
                if (counter <= 0)
                {
                    timeOff = Random.Range(0, 500) / 1000.0f;
                    counter = Random.Range(0, 2000) / 1000.0f;
                }

                counter -= Time.deltaTime;
            }

            // adjust light color
            float c = 0.1f + (GetComponent<Light>().intensity / initialIntensity);
            // The 0.1 offset keeps a dark tube faintly gray, and the cap keeps a full light at
            // white.
            if (c > 1.0f)
            {
                c = 1.0f;
            }

            // adjust color of the glass tube as well
            Renderer renderer = transform.parent.transform.GetComponent<Renderer>();
            if (renderer)
            {
                renderer.material.color = new Color(c, c, c);
            }
        }
        #endregion unity functions
    }
}
