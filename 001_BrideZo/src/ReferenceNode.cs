/// <summary>
/// Value node of kind 22 that points at another ValueBase. AssignFrom copies the tag first, then
/// takes the target from another kind-22 node and throws ArgumentOutOfRangeException for any other
/// kind. Clone shares the same target rather than copying it.
/// </summary>
internal sealed class ReferenceNode : UnsupportedAccessorBase {
    private ValueBase target;
    public ReferenceNode() : base(22) {
    }

    public ValueBase Target() {
        return target;
    }

    public void Target(ValueBase value) {
        target = value;
    }

    public override ValueBase AssignFrom(ValueBase source) {
        this.SetTag(source.GetTag());
        if (source.GetKind() == 22) {
            Target(((ReferenceNode)source).Target());
        } else {
            throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }

    public override ValueBase Clone() {
        ReferenceNode copy = new ReferenceNode();
        copy.Target(Target());
        copy.SetTag(GetTag());
        return copy;
    }
}
