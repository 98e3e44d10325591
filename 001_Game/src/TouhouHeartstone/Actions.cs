namespace TouhouHeartstone.Actions
{
}
