namespace PeldeLix.Tools.Extensions {
        using System.Collections.Generic;
        using System.Linq;
        using PeldeLix.Libs.JSON;

        public static class DictionnaryExtensions {

            /// <summary>
            /// Add a other dictionnary into dictionnary
            /// </summary>
            /// <param name="dict"></param>
            /// <param name="other"></param>
            /// <param name="replace"></param>
            /// <typeparam name="X"></typeparam>
            /// <typeparam name="Y"></typeparam>
            public static void Add<X, Y> (this Dictionary<X, Y> dict, Dictionary<X, Y> other, bool replace = false) {
                foreach (var element in other) {
                    // A key already present keeps its value unless replace is true, so duplicate
                    // keys never throw.
                    if (dict.ContainsKey (element.Key)) {
                        if (replace) {
                            dict[element.Key] = element.Value;
                        }
                        continue;
                    }
                    dict.Add (element.Key, element.Value);
                }
            }
            /// <summary>
            /// Represent a dictionnary in string format
            /// </summary>
            /// <param name="dir"></param>
            /// <typeparam name="X"></typeparam>
            /// <typeparam name="Y"></typeparam>
            /// <returns></returns>
            public static string IntoString<X, Y> (this Dictionary<X, Y> dir) {
                // An empty dictionary yields only this header line.
                var result = $"Directory<{typeof(X)}, {typeof(Y)}> :";
                foreach (var kpv in dir) {
                    result += $"\nKey : {kpv.Key} - Value : {kpv.Value}";
                }
                return result;
            }
            /// <summary>
            /// Convert a dictionnary into a json string through a StringBuilder
            /// NOTE: Please avoid using this method. Use another dedicated methods
            /// </summary>
            /// <param name="d"></param>
            /// <returns></returns>
            public static string ConvertToJSON (this Dictionary<string, object> d) {
                var sb = new System.Text.StringBuilder ();
                sb.Append ("{");
                foreach (var pair in d) {

                    // Keys and string values are written as escaped JSON strings, booleans as true or
                    // false, and any other value as its invariant-culture text.
                    sb.Append (JSONNode.Quote (pair.Key)).Append (":").Append (pair.Value is string ? JSONNode.Quote ((string)pair.Value) : pair.Value is bool ? ((bool)pair.Value ? "true" : "false") : System.Convert.ToString (pair.Value, System.Globalization.CultureInfo.InvariantCulture)).Append (',');
                }
                var result = sb.ToString ();
                // Drops the comma left after the last pair. An empty dictionary gives "{}".
                result = result.TrimEnd (',');
                result += "}";

                return result;
            }

        }
    }
