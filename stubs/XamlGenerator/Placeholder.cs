namespace XamlGenerator { }
