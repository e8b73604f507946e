/*
 * Keeps the current and best score, and saves the module through the player saves each time either
 * one is set.
 */
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;

namespace PeldeLix.Module.SaveModule
{
    public class ScoreModule : SaveModule
    {
        public ScoreModule() : base(-1, TIME_UNIT.Seconds, false)
        {
        }

        int _score;
        int _bestScore;

        public int Score
        {
            get { return _score; }
            set
            {
                _score = value;
                this.Save();
            }
        }

        public int BestScore
        {
            get { return _bestScore; }
            set
            {
                _bestScore = value;
                this.Save();
            }
        }

        /// <summary>
        /// Writes the fields directly, bypassing the setters, so restoring from JSON does not
        /// trigger a save.
        /// </summary>
        public override void Init(JSONObject json)
        {
            _score = json["score"].AsInt;
            _bestScore = json["bestScore"].AsInt;
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject()
            {
                { "score", this._score },
                { "bestScore", this._bestScore }
            };
        }

        /// <summary>
        /// Both scores start at zero after construction and before each restore.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this._score = 0;
            this._bestScore = 0;
        }
    }
}
