// Stands in for the maker's reflection dump: writes the value of every static field of every type in
// the calling assembly (the game), one "Type.Field = value" line each, for debugging.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

public static class ReflectionLogger
{
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static void LogStaticVariableValuesToStringBuilder( StringBuilder Builder )
    {
        const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach ( Type type in Assembly.GetCallingAssembly().GetTypes() )
        {
            if ( type.ContainsGenericParameters ) continue;
            foreach ( FieldInfo field in type.GetFields( flags ) )
            {
                if ( field.IsLiteral ) continue;
                object value;
                try { value = field.GetValue( null ); }
                catch ( Exception e ) { value = "<" + e.GetType().Name + ">"; }
                Builder.Append( type.FullName ).Append( '.' ).Append( field.Name ).Append( " = " ).Append( value ?? "null" ).AppendLine();
            }
        }
    }
}
