/// <summary>
/// Six reward action kinds, D1reward through D6reward, with values 0 to 5.
/// </summary>
public enum ActionType
{
    D1reward,
    D2reward,
    D3reward,
    D4reward,
    D5reward,
    D6reward
}
