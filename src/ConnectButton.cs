using UnityEngine;

//Joins the server of its server list entry
public class ConnectButton : MonoBehaviour {
    public string IPAddress;
    public GameType GameType;

    //The Network Manager of the Game scene connects to the server remembered here
    void OnClick() {
        PlayerPrefs.SetString("ServerIP", IPAddress);
        PlayerPrefs.SetInt("GameType", (int)GameType);
        Application.LoadLevel("Game");
    }
}
