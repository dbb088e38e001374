/*
 * Draws an integer as a row of digit sprites, one child object per digit named by its position,
 * reusing existing children, spacing them 25 units apart and removing leftover children from a
 * longer earlier value.
 */
using UnityEngine;
public class Numbers : MonoBehaviour {
		
	public Sprite[] sprites;
	
	public void SetValue(int value, bool center, float scale = 1.0f, float rotation = 0.0f){
		
		float x = 0;
				
		char[] arr=System.Convert.ToString(value).ToCharArray();
		
		// Integer division centres the row: three digits start at -25 (digits at -25, 0, 25), two
		// digits at -12.
		if (center && arr.Length>1)
				x= -(25*(arr.Length-1))/2;
		
		for(int i=0; i<arr.Length; i++){
			
			if (transform.Find("number_"+i)==null){			
				
				GameObject number= new GameObject();
				number.AddComponent<SpriteRenderer>();
				number.name="number_"+i;
				// sprites is indexed by each digit's numeric value.
				number.GetComponent<SpriteRenderer>().sprite=sprites[(int)(char.GetNumericValue(arr[i]))];
				number.transform.parent=transform;
			}
			else{
				
				transform.Find("number_"+i).GetComponent<SpriteRenderer>().sprite=sprites[(int)(char.GetNumericValue(arr[i]))];
				
			}
			
				transform.Find("number_"+i).localPosition=new Vector3(x,0,-2);
				transform.Find("number_"+i).localScale=new Vector3(scale,scale,1);
				transform.Find("number_"+i).eulerAngles=new Vector3(1,1,rotation);

			x+=25;
						
		}
		
			if (transform.childCount>arr.Length){
				for (int i=arr.Length; i< transform.childCount; i++){
						var num = transform.Find("number_"+i);
						if( num != null){
			           	DelayDestroy.Run(transform.Find("number_"+i).gameObject, 0 );
						}
		         
					}
			}

		
	}
}
