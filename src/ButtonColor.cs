/// <summary>
/// Цвет кнопки финальной игры; значения 0..3 в том же порядке, что и во всех switch.
/// </summary>
public enum ButtonColor
{
    Blue,
    Orange,
    Red,
    Green
}
