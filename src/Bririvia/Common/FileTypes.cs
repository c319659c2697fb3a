namespace Bririvia.Common
{
	/// <summary>
	/// ファイルのタイプ
	/// </summary>
	public enum FileTypes
	{
		Image,
		Movie,
		Music,
		Other
	}
}
