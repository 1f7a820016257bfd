using UnityEngine;
using System.Text.RegularExpressions;

[System.Serializable]
public class FormatNames : MonoBehaviour  {

[SerializeField] private string FirstNamesFemale;
[SerializeField] private string FirstNames;
[SerializeField] private string LastNames;

public void Start (){
		// Entries at indexes 0, 11, 22 and so on are kept; the rest are skipped. The three lists
		// are inspector fields ([SerializeField]), comma-separated, so the scene supplies them.
		string[] lastnames = Regex.Split(LastNames,",");

		string LN = string.Empty;
		int count = 0;
		for(int i=0;i<lastnames.Length;i++){
		if(count==0){
		if(LN!=string.Empty)
		LN+=",";
		LN+= "\"" +  lastnames[i]+"\"";
		}
		count++;
		if(count==11)
		count = 0;
		}
        print (LN);
		

		string[] firstnames = Regex.Split(FirstNames,",");

		string FN = string.Empty;
		for(int i=0;i<firstnames.Length;i++){
		float result;
		// Entries parsing as a number, such as "12" or "3.5", are dropped; every other entry is
		// wrapped in quotes.
		if(!float.TryParse(firstnames[i],out result)){
		// A comma is added only once something has been written, so there is no leading comma.
		if(FN!=string.Empty)
		FN+=",";
		FN+="\"" +  firstnames[i]+"\"";
		}
		
		}
        print (FN);

		string[] femalenames = Regex.Split(FirstNamesFemale,",");

		string FNF = string.Empty;
		for(int i=0;i<femalenames.Length;i++){
		float result2;
		if(!float.TryParse(femalenames[i],out result2)){
		if(FNF!=string.Empty)
		FNF+=",";
		FNF+= "\"" +  femalenames[i]+"\"";
		}
		
		}
        print (FNF);

	}	

	public void Main() {
    }
}
