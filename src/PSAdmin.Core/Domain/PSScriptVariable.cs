namespace PSAdmin.Core.Domain
{
    /// <summary>
    /// A value asked for when the script runs; it replaces the Token in the script text. Value is
    /// not stored.
    /// </summary>
    public class PSScriptVariable
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual string Token { get; set; }
        public virtual string Value { get; set; }
        public virtual PSScript Script { get; set; }
    }
}
