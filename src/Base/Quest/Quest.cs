// Namespace imported by DelineationItem.cs; nothing in it is used.
namespace Assets.Project.Scripts.Base.Quest
{
}
