/// <summary>
/// Button kind in a hover menu. The name is also the icon texture's name under
/// Resources/UI/Others/HoverIcon.
/// </summary>
public enum ActionType
{
    Edit,
    EditBig,
    Delete,
    DeleteBig,
    Shot,
    Animoji,
    FBSign,
}
