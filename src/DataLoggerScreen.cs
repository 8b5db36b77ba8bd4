/*
 * Shows the last data log as slip and throttle series, and lets the player edit the current
 * vehicle's clutch timers, each a lockup and timing pair. Populate and the timer edits only
 * rebuild point lists and set a flag; FixedUpdate then pushes labels and points into both graphs
 * on its next step. LoadClutchTimers replaces the row of timer widgets, each calling back through
 * the static Instance to open the edit panel, and DoneModifyingTimer writes the edited pair back
 * to the vehicle. A Bezier curve helper backed by a factorial table for 0 to 32 is also provided.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataLoggerScreen : MonoBehaviour
{
    /// <summary>
    /// Holds n! for n from 0 to 32, filled by the constructor; factorial indexes it directly, so
    /// any n outside that range throws.
    /// </summary>
    double[] FactorialLookup; 
    public WMG_Axis_Graph graph;
    public WMG_Series slip;
    public WMG_Series lockup;
    public WMG_Series throttle;
    public int smoothPointCount = 50;

    public GameObject slipGraphHolder;
    public GameObject clutchGraphHolder;

    public static DataLoggerScreen Instance;

    public GameObject timerModifier;

    /// <summary>
    /// Timer widgets made by the last LoadClutchTimers, destroyed on the next call; it starts empty
    /// so the first call destroys nothing.
    /// </summary>
    public GameObject[] currentTimerModifiers = new GameObject[0];

    public GameObject changeTimer;

    public TuningSlider changeTimerLockup;
    public TuningSlider changeTimerTiming;

    public int changingTimerNumber;

    public TuningSlider[] lockupSliders;

    public WMG_Axis_Graph clutchSetupGraph;
    public WMG_Series clutchTimers;


    public GameObject timerModificationPanel;
    public GameObject timersPanel;
    WMG_List<Vector2> graphValuesSlip = new WMG_List<Vector2>();
    WMG_List<Vector2> graphValuesLockup = new WMG_List<Vector2>();
    WMG_List<Vector2> graphValuesThrottle = new WMG_List<Vector2>();
    WMG_List<Vector2> graphValuesClutchTimers = new WMG_List<Vector2>();
    List<float> xLabels = new List<float>();
    List<float> xLabelsLockup = new List<float>();
    /// <summary>
    /// Set whenever point lists change; FixedUpdate clears it and applies the data to the graphs
    /// once.
    /// </summary>
    bool showResultsNextFrame;

    public GameObject clutchTuning;

    public int maxRPM;

    public UILabel toggleText;

    public DataLoggerScreen()
    {
        CreateFactorialTable();
    }

    void Start()
    {
        if(Instance == null)
        {
            Instance = this;
        }
    }

    void OnEnable()
    {
        // Refreshes from the stored log each time the screen is enabled; with no log the graphs
        // keep whatever they showed before.
        if(GameState.LastDataLog != null)
        {
            Populate(GameState.LastDataLog);
        }
    }

    public void ModifyClutchTimer(int timerNumber)
    {
        changingTimerNumber = timerNumber;

        timersPanel.SetActive(false);
        changeTimer.SetActive(true);

        // The index comes from the widget's timerNumber, set in LoadClutchTimers, so it matches a
        // position in both vehicle arrays.
        changeTimerLockup.Value = GameState.CurrentVehicle.GetClutchLockup()[timerNumber];
        changeTimerTiming.Value = GameState.CurrentVehicle.GetClutchTiming()[timerNumber];
    }

    public void DoneModifyingTimer()
    {
        float[] lockup = GameState.CurrentVehicle.GetClutchLockup();
        float[] timing = GameState.CurrentVehicle.GetClutchTiming();

        // Overwrites only the edited entry in the arrays fetched from the vehicle, then hands both
        // arrays back through SetClutchData.
        lockup[changingTimerNumber] = changeTimerLockup.Value;
        timing[changingTimerNumber] = changeTimerTiming.Value;

        GameState.CurrentVehicle.SetClutchData(lockup, timing);

        timersPanel.SetActive(true);
        changeTimer.SetActive(false);

        LoadClutchTimers();
    }

    public void Populate(List<string> data)
    {
        // Fresh lists are built rather than cleared; each row is read as x label, throttle, slip,
        // and points get x 1, 2, 3 and so on.
        graphValuesLockup = new WMG_List<Vector2>();
        graphValuesSlip = new WMG_List<Vector2>();
        graphValuesThrottle = new WMG_List<Vector2>();
        xLabels = new List<float>();
        int i = 0;
        foreach (string s in data)
        {
            string[] row = s.Split(',');
            i++;
            // A row with fewer than three fields or a non-numeric field throws here, leaving the
            // lists partly filled.
            xLabels.Add(float.Parse(row[0]));
            graphValuesThrottle.Add(new Vector2(i, float.Parse(row[1])));
            graphValuesSlip.Add(new Vector2(i, float.Parse(row[2])));
        }

        LoadClutchTimers();

        showResultsNextFrame = true;
    }

    public void LoadClutchTimers()
    {
        foreach(GameObject g in currentTimerModifiers)
        {
            Destroy(g);
        }

        float[] lockup = GameState.CurrentVehicle.GetClutchLockup();
        float[] timing = GameState.CurrentVehicle.GetClutchTiming();

        Debug.Log(lockup.Length);

        currentTimerModifiers = new GameObject[timing.Length];

        // Spreads the widgets evenly across 930 units centred on zero: with 4 timers width is
        // 232.5 and x runs -348.75, -116.25, 116.25, 348.75.
        float width = 930f / lockup.Length;

        float start = (-width * (lockup.Length / 2f)) + (width / 2f);

        for (int i = 0; i < lockup.Length; i++)
        {
            GameObject g = Instantiate(timerModifier);
            // Setting the parent this way keeps the world transform, so scale and position are
            // reset afterwards in the panel's own space.
            g.transform.parent = timersPanel.transform;
            g.transform.localScale = new Vector3(1f, 1f, 1f);

            g.transform.localPosition = new Vector3(start, 0f, 0f);

            g.GetComponent<ClutchTimerSettings>().lockup.text = lockup[i].ToString("0.00");
            g.GetComponent<ClutchTimerSettings>().timing.text = timing[i].ToString("0.00");

            g.GetComponent<ClutchTimerSettings>().timerNumber = i;

            g.GetComponent<ClutchTimerSettings>().timerTitle.text = "Timer " + (i + 1);

            start += width;

            currentTimerModifiers[i] = g;
        }

        // Ends by rebuilding the clutch graph points, so every path that reloads timers also
        // schedules a graph refresh.
        RefreshClutchGraph();
    }

    public void RefreshClutchGraph()
    {
        graphValuesClutchTimers = new WMG_List<Vector2>();

        float[] lockup = GameState.CurrentVehicle.GetClutchLockup();
        float[] timing = GameState.CurrentVehicle.GetClutchTiming();

        for (int i = 0; i < lockup.Length; i++)
        {
            graphValuesClutchTimers.Add(new Vector2(i, lockup[i]));
        }

        showResultsNextFrame = true;
    }

    public void ToggleScreen()
    {
        if(graph.gameObject.activeInHierarchy)
        {
            Debug.Log("Showing clutch tuning.");
            ShowClutchTuning();

        }
        else
        {
            ShowDataLog();
        }
    }

    public void ShowClutchTuning()
    {
        LoadClutchTimers();
        slipGraphHolder.gameObject.SetActive(false);
        clutchTuning.SetActive(true);
        clutchGraphHolder.SetActive(true);

        toggleText.text = "Data Log";
    }

    public void ShowDataLog()
    {
        slipGraphHolder.gameObject.SetActive(true);
        clutchTuning.SetActive(false);
        clutchGraphHolder.SetActive(false);

        toggleText.text = "Clutch Setup";
    }

    public void Close()
    {
        UIController.Instance.ShowScreen("Main");
    }

    void FixedUpdate()
    {
        if(showResultsNextFrame)
        {
            showResultsNextFrame = false;
            graph.xAxis.axisLabels.Clear();

            // Limits the x axis to about 20 labels: with 100 rows division is 5 and labels come
            // from rows 0, 5 up to 95; under 40 rows every row is labelled.
            int division = Mathf.Max(1, xLabels.Count / 20);

            for (int i = 0; i < xLabels.Count; i += division)
                graph.xAxis.axisLabels.Add(xLabels[i].ToString("0.00"));

            graph.xAxis.AxisNumTicks = graph.xAxis.axisLabels.Count;

            graph.autoUpdateBarAxisValue = !graph.autoUpdateBarAxisValue;

            slip.pointValues = graphValuesSlip;
            throttle.pointValues = graphValuesThrottle;

            Debug.Log("REFRESHED");

            clutchSetupGraph.xAxis.axisLabels.Clear();

            float[] timing = GameState.CurrentVehicle.GetClutchTiming();

            for (int i = 0; i < timing.Length; i++)
            {
                clutchSetupGraph.xAxis.axisLabels.Add(timing[i].ToString("0.00"));
            }

            // Uses half as many ticks as labels, so 8 timers give 4 ticks.
            clutchSetupGraph.xAxis.AxisNumTicks = clutchSetupGraph.xAxis.axisLabels.Count / 2;
            clutchSetupGraph.autoUpdateBarAxisValue = !clutchSetupGraph.autoUpdateBarAxisValue;

            clutchTimers.pointValues = graphValuesClutchTimers;
        }
    }

    void ClearAndRefresh()
    {

    }

    WMG_List<Vector2> CopyList(WMG_List<Vector2> toCopy)
    {
        WMG_List<Vector2> copy = new WMG_List<Vector2>();

        foreach(Vector2 v in toCopy)
        {
            copy.Add(v);
        }

        return copy;
    }

    double factorial(int n)
    {
        return FactorialLookup[n];
    }
    void CreateFactorialTable()
    {
        double[] f = new double[33];
        f[0] = 1;
        f[1] = 1;
        f[2] = 2;
        f[3] = 6;
        f[4] = 24;
        f[5] = 120;
        f[6] = 720;
        f[7] = 5040;
        f[8] = 40320;
        f[9] = 362880;
        f[10] = 3628800;
        f[11] = 39916800;
        f[12] = 479001600;
        f[13] = 6227020800;
        f[14] = 87178291200;
        f[15] = 1307674368000;
        f[16] = 20922789888000;
        f[17] = 355687428096000;
        f[18] = 6402373705728000;
        f[19] = 121645100408832000;
        f[20] = 2432902008176640000;
        f[21] = 51090942171709440000d;
        f[22] = 1124000727777607680000d;
        f[23] = 25852016738884976640000d;
        f[24] = 620448401733239439360000d;
        f[25] = 15511210043330985984000000d;
        f[26] = 403291461126605635584000000d;
        f[27] = 10888869450418352160768000000d;
        f[28] = 304888344611713860501504000000d;
        f[29] = 8841761993739701954543616000000d;
        f[30] = 265252859812191058636308480000000d;
        f[31] = 8222838654177922817725562880000000d;
        f[32] = 263130836933693530167218012160000000d;
        FactorialLookup = f;
    }

    /// <summary>
    /// Binomial coefficient from the table, for example Ni(4, 2) = 24 / (2 * 2) = 6.
    /// </summary>
    double Ni(int n, int i)
    {
        double a = factorial(n);
        double b = factorial(i);
        double c = factorial(n - i);
        return a / (b * c);
    }

    /// <summary>
    /// Returns Ni(n, i) times t^i times (1 - t)^(n - i), with the zero-power cases at the curve
    /// ends set to 1 directly; for n 2, i 1, t 0.5 this gives 2 * 0.5 * 0.5 = 0.5.
    /// </summary>
    double Bernstein(int n, int i, double t)
    {
        double ti;
        /* Bernstein basis */
        if (t == 0.0 && i == 0)
        {
            ti = 1.0;
        }
        else
        {
            ti = System.Math.Pow(t, i);
        }

        double tn_i;
        if (n == i && t == 1.0)
        {
            tn_i = 1.0;
        }
        else
        {
            tn_i = System.Math.Pow((1 - t), (n - i));
        }

        return Ni(n, i) * ti * tn_i;
    }

    /// <summary>
    /// Evaluates a Bezier curve whose control points are packed x,y pairs in b, writing cpts evenly
    /// spaced points as x,y pairs into p, which needs at least 2 * cpts slots; more than 33 control
    /// points run past the factorial table.
    /// </summary>
    public void Bezier2D(double[] b, int cpts, ref double[] p)
    {
        int npts = b.Length / 2;
        int icount = 0;
        int jcount;
        double step;
        double t = 0.0;

        /* Calculate points on curve */
        step = 1.0 / (cpts - 1);

        for (int i = 0; i != cpts; i++)
        {
            // Snaps t to exactly 1 when repeated steps land just short, so the last point equals
            // the last control point; with cpts 4, step is 1/3 and t runs 0, 1/3, 2/3, 1.
            if ((1.0 - t) < 5e-6) t = 1.0;

            jcount = 0;

            p[icount] = 0.0;
            p[icount + 1] = 0.0;

            for (int j = 0; j != npts; j++)
            {
                double basis = Bernstein(npts - 1, j, t);

                p[icount] += basis * b[jcount];
                p[icount + 1] += basis * b[jcount + 1];
                jcount = jcount + 2;
            }

            icount += 2;
            t += step;
        }
    }
}
