namespace LordeRix
{
    /// <summary>
    /// Holds what the sprite setters share: the conditional override that a sprite setter
    /// (UISpriteSetter) looks for on its own GameObject.
    /// </summary>
    public class SpriteSetter
    {
        /// <summary>
        /// A component that can replace a sprite setter's atlas or key while its condition holds,
        /// and is told when the setter's key changes.
        /// </summary>
        public interface IConditionalOverride
        {
            string GetAtlas();

            string GetKey();

            bool ShouldOverrideAtlas();

            bool ShouldOverrideKey();

            void OnKeyChanged(string in_key);
        }
    }
}
