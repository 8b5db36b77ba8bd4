/*
 * Shows one race offer and starts it, fixing the opponent's strength at the moment the player
 * picks it.
 */
using UnityEngine;

public class RaceLine : MonoBehaviour, IListItem {
    public Race race;

    public UILabel name, wager, type, dial;

    public void SetData(object dataObject) {
        if (dataObject is Race) {
            SetData((Race)dataObject);
        }
    }
    public void IsActive() { }

    public void SetData(Race race) {
        this.race = race;
        name.text = race.opponentName;
        // A payout of 12500 displays as "$12,500".
        wager.text = race.payout.ToString("$0,0");
        if (race.isBracket) {
            type.text = "Bracket";
            dial.text = Utility.Round(TuneTable.CalculateDialIn(race.opponentPowerMin),3).ToString();
        }
        else {
            type.text = "Heads Up";
        }
    }

    public void StartRace() {
        float currentPower = GameState.CurrentVehicle.TotalPower;
        if (!race.isBracket) {
            // Heads-up opponents get random power up to 5% above the player's, so a power of 400
            // gives 400 to 420.
            race.opponentPowerMin = Random.Range(currentPower, currentPower * 1.05f);
        }
        else {
            // Reads back the rounded dial-in shown on screen, so the race uses exactly the
            // displayed value.
            race.opponentDialIn = float.Parse(dial.text);
        }

        GameState.currentRace = race; 
        UIController.Instance.StartRace(Random.Range(0,2),true);
    }
}
