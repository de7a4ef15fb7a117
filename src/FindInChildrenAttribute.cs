using UnityEngine;

/// <summary>
/// インスペクタで使用可能な、子オブジェクトからComponentを取得するためのAttribute
/// </summary>
public class FindInChildrenAttribute : PropertyAttribute
{
}
