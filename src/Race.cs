using UnityEngine;
using System.Collections.Generic;

public class Race {
    public int id;
    public string opponentName;
    public int payout;
    public bool isBracket;
    /// <summary>
    /// Set for bracket races (the dial-in comes from it); heads-up races get it when started.
    /// </summary>
    public float opponentPowerMin;
    public float opponentDialIn;

    public Race(int id, string opponentName, int payout, bool isBracket, float opponentPowerMin) {
        this.id = id;
        this.opponentName = opponentName;
        this.payout = payout;
        this.isBracket = isBracket;
        this.opponentPowerMin = opponentPowerMin;
    }

    /// <summary>
    /// Races 1 to 100 in id order, built once and cached. Payout rises by 75 a race from 200;
    /// every third race is a bracket race against an opponent of 300 hp plus 17 hp per race id.
    /// </summary>
    public static Race[] CareerRaces {
        get {
            if (races == null) {
                string[] names = new string[] {
                    "Billy Joe", "Hank", "Dusty", "Earl", "Cooter", "Big Mike", "Rosie", "Slim",
                    "Tex", "Buck", "Lola", "Rusty", "Duke", "Maverick", "Vince", "Sal",
                    "Nitro Nancy", "The Professor", "Ghost", "Boss"
                };
                races = new Race[100];
                for (int i = 0; i < races.Length; i++) {
                    int id = i + 1;
                    bool isBracket = id % 3 == 0;
                    races[i] = new Race(id, names[i % names.Length], 200 + i * 75, isBracket, isBracket ? 300f + id * 17f : 0f);
                }
            }
            return races;
        }
    }
    private static Race[] races;

    /// <summary>
    /// The races from the group's firstRaceID up to the next group's firstRaceID - 1; the last
    /// group runs to the end. An unknown group gives an empty array.
    /// </summary>
    public static Race[] GroupRaces(int groupID) {
        RaceGroup[] groups = RaceGroup.Groups;
        List<Race> result = new List<Race>();
        for (int g = 0; g < groups.Length; g++) {
            if (groups[g].groupID == groupID) {
                int first = groups[g].firstRaceID;
                int last = g + 1 < groups.Length ? groups[g + 1].firstRaceID - 1 : int.MaxValue;
                foreach (Race r in CareerRaces) {
                    if (r.id >= first && r.id <= last) {
                        result.Add(r);
                    }
                }
            }
        }
        return result.ToArray();
    }
}
