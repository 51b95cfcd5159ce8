public class PluginPlaceholder {}
