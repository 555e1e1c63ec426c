/// <summary>
/// Сцена с тестовыми объектами
/// </summary>
public class TestObject : SceneObject
{
	/// <summary>
	/// Adds nothing beyond the base setup, which attaches an EffectAudio component.
	/// </summary>
	public override void SceneObjectInitialize() {
		base.SceneObjectInitialize();
	}
}
