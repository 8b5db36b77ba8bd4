/*
 * Supplies canned race messages: a table of named notes looked up case-insensitively, and a pool
 * of tips from which one is picked at random on each read. Both are built lazily on first use. The
 * note texts keep their "#" and "[p]" markers as written here.
 */
using UnityEngine;

public class RaceNote {
    public string name, note;
    private static RaceNote[] _notes;
    private static string[] _tips;

    public RaceNote(string name, string note) {
        this.name = name;
        this.note = note;
    }

    /// <summary>
    /// The table is built once and then shared, so callers receive the same array every time.
    /// </summary>
    public static RaceNote[] Notes {
        get {
            if (_notes == null) {
                _notes = new RaceNote[6];
                _notes[0] = new RaceNote("Hiredgun", "# more race[p] until a hired gun race!");
                _notes[1] = new RaceNote("Sponsorship", "# more race[p] until a chance to win a sponsorship!");
                _notes[2] = new RaceNote("Championship", "# more race[p] and the championship is yours!");
                _notes[3] = new RaceNote("Blowup", "If you over-rev your car, it might blow up. Try shifting sooner!");
                _notes[4] = new RaceNote("Limiter", "Hitting the rev limiter slows you down. Shift earlier.");
                _notes[5] = new RaceNote("Best","Congrats on running a new best time!");
            }

            return _notes;
        }
    }

    public static string RandomTip {
        get {
            if (_tips == null) {
                _tips = new string[6];
                _tips[0] = "Tip: Having trouble? Try tuning your car!";
                _tips[1] = "Tip: Not enough grip? Make sure to do a good burnout.";
                _tips[2] = "Tip: Shifting just before the limiter is best.";
                _tips[3] = "Tip: Set your shiftlight to about 200 RPM before your limiter.";
                _tips[4] = "Tip: With better parts, you can run more RPM.";
                _tips[5] = "Tip: Car too slow? Go upgrade it!";
            }
            // The integer overload of Random.Range excludes its upper bound, so only indexes 0 to
            // 5 can be picked.
            return _tips[Random.Range(0, _tips.Length)];
        }
    }

    /// <summary>
    /// Compares lowercased names, so "blowup" finds "Blowup". Returns the first match or null if
    /// none matches, and a null name throws.
    /// </summary>
    public static RaceNote GetNote(string name) {
        foreach (var item in Notes) {
            if (item.name.ToLower() == name.ToLower()) {
                return item;
            }
        }
        return null;
    }
}
