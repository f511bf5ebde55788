/*
 * A string list that starts out holding "YES" then "NO".
 */
using System.Collections.Generic;

namespace TleTools
{
    public class YesNoList : List<string>
    {
       public YesNoList()
        {
            Add("YES");
            Add("NO");
        }
    }
}
