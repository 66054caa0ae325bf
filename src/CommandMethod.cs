/*
 * Wraps a reflected method as a console command. The constructor caches the parameter types,
 * captures the default values of the trailing defaultArgs parameters, and builds a usage string
 * from the name, the generic parameter list and the remaining parameter names.
 * ResolveParameterTypes maps the method's generic parameters by name to concrete types and
 * rebuilds each parameter type from them. Invoke appends the stored defaults to the caller's
 * arguments and closes a generic method over the supplied types. It then calls the method
 * statically, on one object or on several objects, choosing by Target and the QuantumRegistry
 * count.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using QFSW.QC;

public class CommandMethod
{
	//Core
	public readonly string Name;
	public readonly MethodInfo Method;

	//Naming
	public readonly string Description;
	public readonly string Usage;
	public readonly string GenericParameterList;
	public readonly string ParameterNames;

	//Parameters
	public readonly ParameterInfo[] Parameters;
	public readonly Type[] ParameterTypes;
	public readonly Type[] GenericArguments;
	/// <summary>
	/// For example, three parameters with defaultArgs 1 leave 2 arguments the caller must supply.
	/// </summary>
	public int RequiredParameterCount => ParameterTypes.Length - prefilledParameters.Length;

	/// <summary>
	/// Defaults of the last parameters in declaration order; Invoke places them after the caller's
	/// arguments.
	/// </summary>
	private readonly object[] prefilledParameters;

	//Invocation
	public readonly MonoTarget Target;

	/// <summary>
	/// Uses the method's own name; Description stays null and Target keeps its enum default.
	/// </summary>
	public CommandMethod(MethodInfo method, int defaultArgs = 0) : this(method, method.Name, defaultArgs)
	{

	}


    #region Constructors

    //Full constructor
    public CommandMethod(MethodInfo method, CommandAttribute commandOverride, CommandDescriptionAttribute descriptionOverride, int defaultArgs = 0) : this(method, commandOverride, defaultArgs)
	{
		// The standalone description attribute wins only when the command attribute has no
		// description of its own.
		if (descriptionOverride != null && descriptionOverride.HasDescription && string.IsNullOrWhiteSpace(commandOverride.Description))
		{
			Description = descriptionOverride.Description;
		}
	}

	//Overload constructors
	public CommandMethod(MethodInfo method, CommandAttribute overriden, int defaultArgs = 0) : this(method, overriden.Alias, defaultArgs)
	{
		Description = overriden.Description;
		// Only the attribute-based constructors set Target.
		Target = overriden.Target;
	}
    #endregion

    public CommandMethod(MethodInfo method, string commandName, int defaultArgs = 0)
	{
		Name = commandName;
		Method = method;

		Parameters = method.GetParameters();
		ParameterTypes = new Type[Parameters.Length];
		for (int i = 0; i < ParameterTypes.Length; i++)
		{
			ParameterTypes[i] = Parameters[i].ParameterType;
		}

		prefilledParameters = new object[defaultArgs];
		for (int i = 0; i < defaultArgs; i++)
		{
			// With 4 parameters and defaultArgs 2, i = 0 and 1 read parameters 2 and 3.
			int parameterInfoIndex = Parameters.Length - defaultArgs + i;
			prefilledParameters[i] = Parameters[parameterInfoIndex].DefaultValue;
		}

		if (method.IsGenericMethodDefinition)
		{
			GenericArguments = method.GetGenericArguments();
            // For example "<T, U>"; for non-generic methods this stays null, which interpolation
            // renders as nothing.
            GenericParameterList = $"<{string.Join(", ", GenericArguments.Select(x => x.Name))}>";
        }
		else
		{
			GenericArguments = Array.Empty<Type>();
		}

		ParameterNames = string.Empty;
		// Only the required parameters are named, space-separated, e.g. "x y".
		for (int i = 0; i < Parameters.Length - defaultArgs; i++)
		{
			ParameterNames += $"{(i != 0 ? " " : string.Empty)}{Parameters[i].Name}";
		}

		if (RequiredParameterCount > 0)
		{
			// e.g. "Foo<T> x y".
			Usage = $"{Name}{GenericParameterList} {ParameterNames}";
		}
		else
		{
			Usage = $"{Name}{GenericParameterList}";
		}
	}

    //--Properties

	public bool IsStaticMethod => Method.IsStatic;

	public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

	public bool IsGeneric => GenericArguments.Length > 0;

	public bool HasMultipleGenericArguments() => GenericArguments.Length > 1;

    //--Invocation

    public Type[] ResolveParameterTypes(params Type[] newGenericArgs)
	{
		// Substitutes must pair one-to-one with GenericArguments in declaration order.
		if (newGenericArgs.Length != GenericArguments.Length)
		{
			throw new ArgumentException("Incorrect number of generic subsitution types were supplied.");
		}

		System.Collections.Generic.Dictionary<string, Type> subs = new System.Collections.Generic.Dictionary<string, Type>();
		for (int i = 0; i < newGenericArgs.Length; i++)
		{
			// Keyed by name because the parameter types refer to the method's generic parameters
			// by those same names, e.g. T -> int.
			subs.Add(GenericArguments[i].Name, newGenericArgs[i]);
		}

		Type[] parameters = new Type[ParameterTypes.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			if (ParameterTypes[i].ContainsGenericParameters)
			{
				parameters[i] = SubstituteArg(ParameterTypes[i], subs);
			}
			else
			{
				parameters[i] = ParameterTypes[i];
			}
		}

		return parameters;
	}

	/// <summary>
	/// Rebuilds an open type bottom-up. For T[] with T -&gt; int, the array branch recurses to T,
	/// gets int and returns int[]. For List&lt;T&gt; the generic branch substitutes each argument
	/// and re-closes the definition.
	/// </summary>
	private Type SubstituteArg(Type original, System.Collections.Generic.Dictionary<string, Type> subs)
	{
		//Trivial case
		if (!original.ContainsGenericParameters)
		{
			return original;
		}
		
		//Generic parameter
		if (subs.ContainsKey(original.Name))
		{
			return subs[original.Name];
		}

		//Array
		if (original.IsArray)
		{
			return SubstituteArg(original.GetElementType(), subs).MakeArrayType();
		}

		//Generic class
		if (original.IsGenericType)
		{
			Type def = original.GetGenericTypeDefinition();
			Type[] args = original.GetGenericArguments();

			for (int i = 0; i < args.Length; i++)
			{
				args[i] = SubstituteArg(args[i], subs);
			}

			return def.MakeGenericType(args);
		}

		// Other open shapes that are neither a named generic parameter, an array nor a generic
		// type end here, for example a by-ref T.
		throw new ArgumentException($"Could not construct the generic type {original}");
	}

	public object Invoke(object[] args, Type[] genericSubstitutes)
	{
		// args must hold exactly the required arguments in order, since the defaults are copied in
		// straight after them.
		object[] parameters = new object[args.Length + prefilledParameters.Length];
		Array.Copy(args, 0, parameters, 0, args.Length);
		Array.Copy(prefilledParameters, 0, parameters, args.Length, prefilledParameters.Length);

		MethodInfo invokeMethod = Method;
		if (IsGeneric)
		{
			try
			{
				// A constraint or count mismatch raises ArgumentException, which is rethrown
				// naming the command.
				invokeMethod = Method.MakeGenericMethod(genericSubstitutes);
			}
			catch (ArgumentException)
			{
				throw new ArgumentException($"Supplied generic parameters did not satisfy the generic constraints imposed by '{Name}'");
			}
		}

        if (IsStaticMethod)
        {
            return invokeMethod.Invoke(null, parameters);
        }

        Type declaringType = invokeMethod.DeclaringType;
		// The registry count only matters for MonoTarget.Registry.
		int numRegObjects = QuantumRegistry.CountOfType(declaringType);

		//Checking if this should be invoked on a single object
		if ((Target == MonoTarget.Single) || (numRegObjects == 1 && Target == MonoTarget.Registry))
		{
			// Reached for Single, or for Registry when exactly one object is registered.
			UnityEngine.Object obj;
			//Locating the target object
			if (Target == MonoTarget.Single)
			{
				// Single uses whichever instance FindObjectOfType returns.
				obj = UnityEngine.Object.FindObjectOfType(invokeMethod.DeclaringType);
				if (!obj)
				{
					throw new Exception($"No objects of type {declaringType} could not be found so the command could not be invoked.");
				}
			}
			else
			{
				obj = QuantumRegistry.GetAllOfType(declaringType)[0];
			}

			return invokeMethod.Invoke(obj, parameters);
		}
		
		else if (Target == MonoTarget.All || (numRegObjects > 1 && Target == MonoTarget.Registry)) //Checking if this should be invoked on all objects of its type
		{
			UnityEngine.Object[] objs;

			//Locating the target objects
			if (Target == MonoTarget.All)
			{
				// Sorting by name makes the order of calls and of the results follow the object
				// names.
				objs = UnityEngine.Object.FindObjectsOfType(invokeMethod.DeclaringType).OrderBy(x => x.name).ToArray();
				if (objs.Length == 0 )
				{
					throw new Exception($"No objects of type {declaringType} could not be found so the command could not be invoked.");
				}
			}
			else
			{
				objs = QuantumRegistry.GetAllOfType(declaringType);
			}

			// Maps each target object to its return value; null returns, including those of void
			// methods, are left out, so a void command yields an empty dictionary.
			System.Collections.Generic.Dictionary<UnityEngine.Object, object> results = new System.Collections.Generic.Dictionary<UnityEngine.Object, object>();
			for (int i = 0; i < objs.Length; i++)
			{
				object result = invokeMethod.Invoke(objs[i], parameters);
				if (result != null)
				{
					results.Add(objs[i], result);
				}
			}

			return results;
		}
		else //An object must already exist in the registry for this to be invoked
		{
			// Reached for Registry with no registered objects, or for any Target value not handled
			// above.
			throw new Exception($"No objects of type {declaringType} could be found in the registry so the command could not be invoked. Please add objects to the registry by using QFSW.QC.QuantumRegistry.Register");
		}
	}

}
