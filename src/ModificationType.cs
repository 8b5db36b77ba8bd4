public enum ModificationType {
    NONE,
    ENGINE,
    POWER_ADDER,
    DRIVETRAIN,
    TIRES,
    BODY
}
