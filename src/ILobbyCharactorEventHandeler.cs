/// <summary>
/// Receives a lobby character's info, one method for a tap and one for a long press.
/// </summary>
public interface ILobbyCharactorEventHandeler
{
    void OnClick_LobbyActor(Pvp_LobbyCharacterInfo info);

    void OnTouchLongTime_LobbyActor(Pvp_LobbyCharacterInfo info);
}
