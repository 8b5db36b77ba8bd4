/*
 * Fills one list panel with a race group and opens that group's career races when the player
 * chooses to race.
 */
using UnityEngine;

public class RaceGroupDisplay : MonoBehaviour, IListItem {
    public RaceGroup raceGroup;
    public UILabel name, description, complete;
    public UITexture background;
    public GameObject lockedScreen;

    public void SetData(object dataObject) {
        
        if (dataObject is RaceGroup) {
            Populate((RaceGroup)dataObject);
        }
    }
    public void IsActive() { }

    public void Populate(RaceGroup group) {
        this.raceGroup = group;

        name.text = group.name;
        description.text = group.description;
        // The lock overlay shows while the group's first race is beyond current progress; at
        // progress 17, County (10) is open and State (18) stays locked.
        lockedScreen.SetActive((group.firstRaceID > GameState.CareerProgress));
        background.mainTexture = (Texture)Resources.Load(raceGroup.background);
    }

    public void GoRacing() {
        CareerRaceListHandler.Instance.Populate(raceGroup.groupID);
        RaceScreen.Instance.ShowCareerRaces();
    }
}
