/// <summary>
/// Two genders; Male is 0, so it is the default value.
/// </summary>
public enum GenderType
{
    Male,
    Female
}
