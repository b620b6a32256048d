/// <summary>
/// Six favourite animals, numbered from 0 in the listed order.
/// </summary>
public enum FavoriteAnimalType
{
    Cat,
    Dog,
    Horse,
    Owl,
    Rabbit,
    Sheep
}
