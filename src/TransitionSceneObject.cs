/// <summary>
/// Сцена с возможностями перехода между локациями
/// </summary>
public class TransitionSceneObject : SceneObject
{
	/// <summary>
	/// Name of the location this exit leads to.
	/// </summary>
	public string LocationName;
}
