public class Customise_NewItemsUnlocked
{
}
