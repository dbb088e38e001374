/*
 * Holds inspector references for one city score entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreCityTemplate : MonoBehaviour
{
	public Image medal;

	public Image treasure;

	public Text time;

	public Text city_name;

	public GameObject score_city;
}
