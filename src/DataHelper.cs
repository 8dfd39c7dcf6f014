using System.Collections.Generic;
using UnityEngine;

using System.Linq;

public class DataHelper : MonoBehaviour {

    /// <summary>
    /// Assumes ASCII digits only. A sign or other character is not rejected and gives wrong values.
    /// Example: "42" gives 42. An empty string gives 0.
    /// </summary>
    public static int IntParseFast(string value) {
        int result = 0;
        for (int i = 0; i < value.Length; i++) {
            char letter = value[i];
            result = 10 * result + (letter - 48);
        }
        return result;
    }


    public static List<List<string>> ParseData(string dataToParse) {

        // guarda os dados
        List<List<string>> parsedData = new List<List<string>>();

        // se os dados não forem null
        if (dataToParse != string.Empty) {
            
            // quebra a string e guarda em um array, as linhas de acordo com o KEY
            string[] rows = dataToParse.Split(";"[0]);

            // percorre todos os elementos, quebrando por coluna, onde as primeiras indexes da linha sao todas as row data
            for (int i = 0; i < rows.Length; i++) {

                // caso esteja vazio sai do loop
                if (rows[i] == string.Empty)
                    break;

                string[] columns = rows[i].Split("-"[0]);

                // adiciona as linhas
                parsedData.Add(columns.ToList());

            }
        }

        // retorna os dados
        return parsedData;
    }
}
