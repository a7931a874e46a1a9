/*
 * Shapes for place autocomplete replies: RootObject holds the status and the predictions.
 * CityPrediction compares by its CityPred text, so a HashSet or Distinct drops repeated cities.
 */
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class Prediction
    {
        public string description { get; set; }
        public string place_id { get; set; }
    }

    public class RootObject
    {
        public List<Prediction> predictions { get; set; }
        public string status { get; set; }
    }

    public class CityPrediction
    {
        public string CityPred { get; set; }

        public override bool Equals(object obj) => obj is CityPrediction other && other.CityPred == CityPred;

        public override int GetHashCode() => CityPred == null ? 0 : CityPred.GetHashCode();
    }
}
