/*
 * Builds a table of console commands by reflecting over the loaded assemblies, and serves that
 * table. Reload checks each type in every allowed assembly and turns each method, property
 * accessor and field marked with CommandAttribute into one or more CommandMethod entries. Each
 * entry is keyed by alias and required parameter count, and the table is filled under a lock.
 * Execute loads the table on first use and splits the typed text into a name, optional generic
 * arguments and argument strings. It then looks up the matching entry, converts the strings and
 * invokes it. Search, the manual and the command list read the same table, and several of those
 * readers are themselves registered as commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;
using System.Threading;

public static class CommandProcessor
{
	/// <summary>
	/// Returned unchanged by the zero-argument 'help' command. The one-argument 'help' alias goes
	/// to GenerateManual instead.
	/// </summary>
	private const string HelpText =
		"Welcome to Quantum Console! In order to see specific help about any specific command, " +
		"please use the 'man' command. Use 'man man' to see more about the man command. " +
		"To see a full list of all commands, use 'all-commands'.\n\n";

	/// <summary>
	/// How in depth the Development Procecssor should check for errors
	/// </summary>
	public static LogVerbosity Verbosity = LogVerbosity.Full;

	/// <summary>
	/// Maps 'alias(requiredParameterCount)' to its command, e.g. 'man(0)' and 'man(1)', so one
	/// alias can hold one overload per argument count. Filled only inside Reload, under a lock on
	/// this same object.
	/// </summary>
	private static readonly Dictionary<string, CommandMethod> commandTable = new Dictionary<string, CommandMethod>();

	/// <summary>
	/// Set to true once a scan finishes. Reload checks it, so only the first call scans unless
	/// forceReload is passed.
	/// </summary>
	public static bool IsLoaded { get; private set; } = false;
	/// <summary>
	/// True only while Reload is filling the table, and readable from other threads while a
	/// threaded Reload runs.
	/// </summary>
	public static bool IsLoading { get; private set; } = false;

	/// <summary>
	/// Counts table entries, not distinct names, so each alias and each overload adds one.
	/// Incremented with Interlocked and reset to zero with the table on a forced reload.
	/// </summary>
	private static int commandCount = 0;
	/// <summary>
	/// The attribute sits on the property, so Reload registers the property's getter under
	/// 'command-count(0)'.
	/// </summary>
	[Command("command-count", "Gets the number of loaded commands")]
	public static int CommandCount => commandCount;

	[Command("help", "Shows a basic help guide for Quantum Console")]
	static string GetHelp() => HelpText;

	/// <summary>
	/// These take no parameters, so they register as 'man(0)' and 'manual(0)' beside
	/// GenerateManual's one-argument entries under the same aliases.
	/// </summary>
	[Command("man")]
	[Command("manual")]
	static string GetManualHelp() =>
		"To use the man command, simply put the desired command name in front of it. For example, " +
		"'man my-command' will generate the manual for 'my-command'";

	/// <summary>
	/// Also registered as 'help(1)', so 'help name' prints the same manual as 'man name'.
	/// </summary>
	[CommandDescription("Generates a user manual for any given command, including built in ones. " +
		"To use the man command, simply put the desired command name infront of it. For example, " +
		"'man my-command' will generate the manual for 'my-command'")]
	[Command("man")]
	[Command("manual")]
	[Command("help")]
	static string GenerateManual(string commandName)
	{
		// Matches on the text before '(' in each key, which gathers every overload of the name.
		// Sorting puts 'x(0)' before 'x(1)', and that order decides both the listed signatures and
		// which overload supplies first-seen information below.
		string[] matchedMethods = commandTable.Keys.Where(key => key.Split('(')[0] == commandName).OrderBy(key => key).ToArray();
		if (matchedMethods.Length == 0) throw new ArgumentException($"No command with the name {commandName} was found.");

		// Keyed by parameter name across all overloads. A name shared by two overloads is listed
		// once, with the type from the first overload in key order.
		Dictionary<string, ParameterInfo> parameters = new Dictionary<string, ParameterInfo>();
		Dictionary<string, Type> genericParameters = new Dictionary<string, Type>();
		Dictionary<string, ParameterDescriptionAttribute> paramDescriptions = new Dictionary<string, ParameterDescriptionAttribute>();

		string manual = $"Generated user manual for {commandName}\nAvailable command signatures:";
		for (int a = 0; a < matchedMethods.Length; a++)
		{
			CommandMethod method = commandTable[matchedMethods[a]];
			manual += $"\n   - {method.Usage}";
			// Instance commands also show their mono-target mode in lower case.
			if (!method.IsStaticMethod) manual += $" (mono-target = {method.Target.ToString().ToLower()})";
			// Only required parameters are described, so an overload that omits defaulted
			// parameters contributes just its leading ones.
			for (int b = 0; b < method.RequiredParameterCount; b++)
			{
				ParameterInfo parameter = method.Parameters[b];
				if (!parameters.ContainsKey(parameter.Name)) parameters.Add(parameter.Name, parameter);
				if (!paramDescriptions.ContainsKey(parameter.Name))
				{
					ParameterDescriptionAttribute customAttrib = parameter.GetCustomAttribute<ParameterDescriptionAttribute>();
					// A description attribute is kept only if it reports having a description, and
					// the first overload in key order wins.
					if (customAttrib != null && customAttrib.HasDescription) paramDescriptions.Add(parameter.Name, customAttrib);
				}
			}
			// Generic parameters are merged by name, so a T declared by two overloads is listed
			// once.
			if (method.IsGeneric)
			{
				foreach (Type genericParameter in method.GenericArguments)
				{
					if (!genericParameters.ContainsKey(genericParameter.Name)) genericParameters.Add(genericParameter.Name, genericParameter);
				}
			}
		}

		if (parameters.Count > 0)
		{
			manual += "\nParameter info:";
			foreach (ParameterInfo parameter in parameters.Values.ToArray())
			{
				manual += $"\n   - {parameter.Name}: {TypeFormatter.OHBMOCNNHDP(parameter.ParameterType)}";
			}
		}

		string constraintsManual = string.Empty;
		if (genericParameters.Count > 0)
		{
			Type[] generics = genericParameters.Values.ToArray();
			for (int a = 0; a < generics.Length; a++)
			{
				Type generic = generics[a];
				// Constraint text follows C# declaration order: struct or class first, then type
				// constraints formatted by TypeFormatter.OHBMOCNNHDP, then new() last. A parameter
				// with no constraints adds no line.
				Type[] constraints = generic.GetGenericParameterConstraints();
				GenericParameterAttributes constraintFlags = generic.GenericParameterAttributes;

				List<string> constraintsText = new List<string>();
				if (constraintFlags.HasFlag(GenericParameterAttributes.NotNullableValueTypeConstraint)) constraintsText.Add("struct");
				if (constraintFlags.HasFlag(GenericParameterAttributes.ReferenceTypeConstraint)) constraintsText.Add("class");
				for (int b = 0; b < constraints.Length; b++)
				{
					constraintsText.Add(TypeFormatter.OHBMOCNNHDP(constraints[b]));
				}
				if (constraintFlags.HasFlag(GenericParameterAttributes.DefaultConstructorConstraint)) constraintsText.Add("new()");
				if (constraintsText.Count > 0) constraintsManual += $"\n   - {generic.Name}: {string.Join(", ", constraintsText)}";
			}
		}

		// The heading is added only when at least one generic parameter produced a constraint
		// line.
		if (!string.IsNullOrWhiteSpace(constraintsManual)) manual += $"\nGeneric constraints:{constraintsManual}";

		// Only the first overload in key order that carries a description is printed, and later
		// descriptions are ignored.
		for (int a = 0; a < matchedMethods.Length; a++)
		{
			CommandMethod method = commandTable[matchedMethods[a]];
			if (method.HasDescription)
			{
				manual += $"\n\nCommand description:\n{method.Description}";
				break;
			}
		}

		if (paramDescriptions.Count > 0)
		{
			manual += "\n\nParameter descriptions:";
			// Iterates parameters rather than paramDescriptions, so descriptions appear in the
			// same order as the parameter info above.
			foreach (ParameterInfo parameter in parameters.Values.ToArray())
			{
				if (paramDescriptions.ContainsKey(parameter.Name)) manual += $"\n - {parameter.Name}: {paramDescriptions[parameter.Name].Description}";
			}
		}

		return manual;
	}

	[Command("commands")]
	[CommandDescription("Generates a list of all commands currently loaded by the Quantum Console Processor")]
	[Command("all-commands")]
	static string GenerateCommandList()
	{
		HashSet<string> encounteredNames = new HashSet<string>();
		// Sorted keys keep overloads of a name together, and the set keeps each name once, so
		// 'man(0)' and 'man(1)' produce one 'man' line.
		string[] matchedMethods = commandTable.Keys.OrderBy(key => key).ToArray();
		string manual = "List of all commands loaded by the Quantum Processor. Use 'man' on any command to see more:";
		for (int a = 0; a < matchedMethods.Length; a++)
		{
			CommandMethod method = commandTable[matchedMethods[a]];
			if (!encounteredNames.Contains(method.Name))
			{
				encounteredNames.Add(method.Name);
				manual += $"\n   - {method.Name}";
			}
		}

		return manual;
	}

	/// <summary>
	/// Checks only the required parameters, so an overload that omits a defaulted parameter of an
	/// unsupported type can still register. For f(int a, Foo b = null) with Foo unsupported, 'f(1)'
	/// is added and 'f(2)' is rejected.
	/// </summary>
	private static bool IsSupported(CommandMethod command)
	{
		for (int a = 0; a < command.RequiredParameterCount; a++)
		{
			ParameterInfo parameter = command.Parameters[a];
			if (!IsSupportedType(parameter.ParameterType)) return false;
		}

		return true;
	}

	private static bool IsSupportedType(Type type)
	{
		// Arrays recurse to their element type, so int[][] is accepted because int is.
		if (type.IsArray) return IsSupportedType(type.GetElementType());
		if (supportedTypes.Contains(type)) return true;

		// Any subclass of Component, any enum and any array pass through the base-type set.
		// Generic types are matched by TypeUtility.OCFONDOPGDP against List<>, Stack<> and
		// Queue<>.
		if (supportedBaseTypes.Any(baseType => baseType.IsAssignableFrom(type))) return true;
		if (supportedGenericTypes.Any(genericType => TypeUtility.OCFONDOPGDP(type, genericType))) return true;

		// Open generic parameters are accepted here, and their concrete types are chosen only when
		// Execute resolves them.
		if (type.IsGenericParameter) return true;

		return false;
	}

	/// <summary>
	/// Fills parallel arrays in which commandMembers[i] is the member carrying the attributes and
	/// commandMethods[i] is what gets invoked for it. Methods come first, then one slot per
	/// property accessor (setter before getter), then two slots per field: a read block followed by
	/// a write block. Slots left unset stay null, and Reload skips them.
	/// </summary>
	private static void ExtractMembers(Type type, out MethodInfo[] commandMethods, out MemberInfo[] commandMembers)
	{
		BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		// Instance members are gathered only for MonoBehaviour types. Every other type contributes
		// static members only.
		if (typeof(MonoBehaviour).IsAssignableFrom(type)) flags |= BindingFlags.Instance;

		MethodInfo[] methods = type.GetMethods(flags);
		PropertyInfo[] properties = type.GetProperties(flags);
		FieldInfo[] fields = type.GetFields(flags);

		// With 3 methods, 1 read-write property and 2 fields, the size is 3 + 2 + 2*2 = 9. Methods
		// take slots 0-2, the property takes 3-4, field reads take 5-6 and field writes take 7-8.
		int totalMembers = methods.Length + fields.Length * 2 + properties.Sum(property => (property.CanRead ? 1 : 0) + (property.CanWrite ? 1 : 0));

		commandMethods = new MethodInfo[totalMembers];
		commandMembers = new MemberInfo[totalMembers];
		Array.Copy(methods, commandMethods, methods.Length);
		Array.Copy(methods, commandMembers, methods.Length);

		int freeIndex = methods.Length;
		for (int a = 0; a < properties.Length; a++)
		{
			if (properties[a].CanWrite)
			{
				commandMembers[freeIndex] = properties[a];
				commandMethods[freeIndex] = properties[a].SetMethod;
				freeIndex++;
			}

			if (properties[a].CanRead)
			{
				commandMembers[freeIndex] = properties[a];
				commandMethods[freeIndex] = properties[a].GetMethod;
				freeIndex++;
			}
		}

		// Starts the field blocks at the end minus two slots per field. This lands right after the
		// property slots because the size counted each accessor.
		int fieldIndex = commandMembers.Length - fields.Length * 2;
		for (int a = 0; a < fields.Length; a++)
		{
			// Fields for which TypeUtility.CLNADIIDJLH holds take only the read slot, filled with
			// a FieldDelegateMethod when TypeUtility.MLIFKMFHCEE also holds. Otherwise that slot
			// stays null.
			if (TypeUtility.CLNADIIDJLH(fields[a]))
			{
				if (TypeUtility.MLIFKMFHCEE(fields[a]))
				{
					FieldDelegateMethod delegateMethodInfo = new FieldDelegateMethod(fields[a]);
					commandMembers[fieldIndex + a] = fields[a];
					commandMethods[fieldIndex + a] = delegateMethodInfo;
				}
				else if (Verbosity >= LogVerbosity.Moderate)
				{
					Debug.LogWarning($"Development Processor Warning: Could not add '{fields[a].Name}' to the table as it is an invalid delegate type.");
				}
			}
			else
			{
				StaticFieldAccessor readMethodInfo = new StaticFieldAccessor(fields[a], StaticFieldAccessor.AccessMode.Read);
				commandMembers[fieldIndex + a] = fields[a];
				commandMethods[fieldIndex + a] = readMethodInfo;

				// Constants and readonly fields get no write accessor, so their write slot remains
				// null.
				if (!fields[a].IsLiteral && !fields[a].IsInitOnly)
				{
					StaticFieldAccessor writeMethodInfo = new StaticFieldAccessor(fields[a], StaticFieldAccessor.AccessMode.Write);
					// Write slots sit one field-count past the read slots. With 2 fields, field 0
					// reads at fieldIndex+0 and writes at fieldIndex+2.
					int writeFieldIndex = fields.Length + a;

					commandMembers[fieldIndex + writeFieldIndex] = fields[a];
					commandMethods[fieldIndex + writeFieldIndex] = writeMethodInfo;
				}
			}
		}
	}

	private static bool IsAssemblyAllowed(Assembly assembly)
	{
		// These are plain prefix tests on the full name, so any assembly whose name begins with
		// one of these strings, such as UnityEngine.CoreModule, is not scanned.
		string[] prohibited = new string[] { "System", "Unity", "Microsoft", "Mono.", "mscorlib" };
		string fullName = assembly.FullName;
		for (int a = 0; a < prohibited.Length; a++)
		{
			string prohibitor = prohibited[a];
			if (fullName.StartsWith(prohibitor))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Read once when the class is initialised, so Reload scans only the assemblies present at that
	/// time.
	/// </summary>
	private static readonly Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

	/// <summary>
	/// Without threaded, the scan runs on the calling thread. With it, a background thread runs the
	/// unthreaded path and this call returns at once. The scan happens only when nothing is loaded
	/// yet or forceReload is set, and a concurrent caller waits on the lock, then finds IsLoaded
	/// true and does nothing.
	/// </summary>
	public static void Reload(bool threaded = false, bool forceReload = false)
	{
		if (threaded)
		{
			Thread loadingThread = new Thread(() => Reload(false, forceReload));
			loadingThread.IsBackground = true;
			loadingThread.Start();
		}
		else
		{
			lock(commandTable)
			{
				if (!IsLoaded || forceReload)
				{
					IsLoading = true;
					// Clears only when a previous load finished, since a first load already starts
					// from the empty table.
					if (forceReload && IsLoaded)
					{
						commandTable.Clear();
						commandCount = 0;
					}

					for (int a = 0; a < loadedAssemblies.Length; a++)
					{
						if (!IsAssemblyAllowed(loadedAssemblies[a])) continue;

						Type[] types = loadedAssemblies[a].GetTypes();
						for (int b = 0; b < types.Length; b++)
						{
							Type type = types[b];
							ExtractMembers(type, out MethodInfo[] methods, out MemberInfo[] members);

							for (int c = 0; c < methods.Length; c++)
							{
								MemberInfo memberInfo = members[c];
								MethodInfo method = methods[c];
								// Null slots left by ExtractMembers are skipped here.
								if (memberInfo == null) continue;

								// Each CommandAttribute on a member is a separate alias, so
								// GetManualHelp yields entries under both 'man' and 'manual'.
								CommandAttribute[] aliases = memberInfo.GetCustomAttributes<CommandAttribute>().ToArray();
								CommandDescriptionAttribute desc = memberInfo.GetCustomAttribute<CommandDescriptionAttribute>();

								for (int d = 0; d < aliases.Length; d++)
								{
									if (!aliases[d].IsValid)
									{
										if (Verbosity >= LogVerbosity.Moderate) Debug.LogWarning($"Development Processor Warning: Could not add '{aliases[d].Alias}' to the table as it is invalid.");
										continue;
									}

									CommandPlatformAttribute attrib = memberInfo.GetCustomAttribute<CommandPlatformAttribute>();
									// A CommandPlatformAttribute on the member overrides the
									// alias's own platform mask. The entry is added only if the
									// mask includes the running platform.
									if ((attrib?.Platform ?? aliases[d].Platform).HasFlag(RuntimePlatformExtensions.ToPlatformMask(Application.platform)))
									{
										ParameterInfo[] parameters = method.GetParameters();
										// One entry is registered per count of omitted optional
										// parameters, from none to all, so a method with two
										// defaulted parameters yields three overloads, each keyed
										// by its own required count.
										for (int defaultParameterCount = parameters.Count(parameter => parameter.HasDefaultValue), defaultArgs = 0; defaultArgs < defaultParameterCount + 1; defaultArgs++)
										{
											CommandMethod commandMethod = new CommandMethod(method, aliases[d], desc, defaultArgs);
											if (!IsSupported(commandMethod))
											{
												if (Verbosity >= LogVerbosity.Moderate) Debug.LogWarning($"Development Processor Warning: Could not add '{commandMethod.Usage}' to the table as it is not supported.");
												continue;
											}

											// On a duplicate key the first entry registered is
											// kept, so the scan order over assemblies and types
											// decides which one wins.
											string unique_identifier = $"{commandMethod.Name}({commandMethod.RequiredParameterCount})";
											if (commandTable.ContainsKey(unique_identifier))
											{
												if (Verbosity >= LogVerbosity.Moderate)
												{
													string full_name = $"{types[b].FullName}.{method.Name}";
													Debug.LogWarning($"Development Processor Warning: Could not add {full_name} to the table as another method with the same alias and paramater count, {unique_identifier}, already exists.");
												}
												continue;
											}

											commandTable.Add(unique_identifier, commandMethod);
											Interlocked.Increment(ref commandCount);
										}
									}
								}
							}
						}
					}

					IsLoading = false;
					IsLoaded = true;
					GC.Collect(3, GCCollectionMode.Forced, false, true);
				}
			}
		}
	}

	/// <summary>
	/// Throws ArgumentException for empty input, unknown names, wrong argument counts and generic
	/// mismatches. Exceptions from conversion or invocation are not caught here.
	/// </summary>
	public static object Execute(string commandText)
	{
		// Loads on the calling thread at first use. If a threaded load holds the lock, this call
		// waits for it.
		Reload();
		commandText = commandText.Trim();

		// Text starting with '#define' skips TextLimiter.OMPDKDANINM, and all other text goes
		// through it before parsing.
		if (!commandText.StartsWith("#define", StringComparison.CurrentCulture))
		{
			commandText = TextLimiter.OMPDKDANINM(commandText, 1000);
		}

		if (string.IsNullOrWhiteSpace(commandText)) throw new ArgumentException("Cannot parse an empty string.");

		// The first element is the command name, possibly with generic arguments attached, and the
		// rest are argument strings. The bracket and quote characters are passed as the opening
		// and closing sets.
		string[] split = ArgumentSplitter.JGAOOAJBBNO(commandText, ' ', "<({[\"".ToCharArray(), ">)}]\"".ToCharArray());
		string commandName = split[0];
		string[] args = ArrayUtility.GIDGALEPHIF(split, 1, split.Length - 1);
		int argCount = args.Length;

		// Splits at the first '<' only, so 'spawn<int> 5' gives the name 'spawn', the indicator
		// '<int>' and the key 'spawn(1)'.
		string[] nameGenericSplit = commandName.Split(new char[] { '<' }, 2);
		string genericArgsIndicator = nameGenericSplit.Length <= 1 ? string.Empty : $"<{nameGenericSplit[1]}";

		commandName = nameGenericSplit[0];

		string unique_identifier = $"{commandName}({argCount})";
		if (!commandTable.ContainsKey(unique_identifier))
		{
			// Tells a wrong argument count apart from an unknown name. With 'man(0)' and 'man(1)'
			// present, 'man a b' reports that no two-parameter overload exists.
			if (commandTable.Keys.Any(key => key.Contains($"{commandName}(") && commandTable[key].Name == commandName))
				throw new ArgumentException(string.Format("No overload of '{0}' with {1} parameters could be found.", commandName, argCount));

			throw new ArgumentException(string.Format("Command '{0}' could not be found.", commandName));
		}

		CommandMethod command = commandTable[unique_identifier];
		Type[] typeGenericArgs = Array.Empty<Type>();

		if (command.IsGeneric)
		{
			int expectedGenericCount = command.GenericArguments.Length;
			// The indicator keeps its '<', and the splitter is given ',' together with '<' and
			// '>'. The resulting count must equal the method's generic arity exactly.
			string[] genericArgNames = ArgumentSplitter.JGAOOAJBBNO(genericArgsIndicator, ',', '<', '>');
			if (genericArgNames.Length == expectedGenericCount)
			{
				typeGenericArgs = new Type[genericArgNames.Length];
				// Each name is turned into a Type by TypeFormatter.CGDEJBHPGHC.
				for (int a = 0; a < typeGenericArgs.Length; a++) typeGenericArgs[a] = TypeFormatter.CGDEJBHPGHC(genericArgNames[a]);
			}
			else throw new ArgumentException($"Generic command '{commandName}' requires {expectedGenericCount} generic parameter{(expectedGenericCount != 1 ? "s" : string.Empty)} but was supplied with {genericArgNames.Length}.");
		}
		else if (genericArgsIndicator != string.Empty) throw new ArgumentException($"Command '{commandName}' is not a generic command and cannot be invoked as such.");

		// Parameter types are resolved against the chosen generic arguments before conversion, so
		// a T parameter is converted as the supplied type.
		var convertedArgs = ConvertArguments(command.ResolveParameterTypes(typeGenericArgs), args);
		return command.Invoke(convertedArgs, typeGenericArgs);
	}

	/// <summary>
	/// Converts each string with TypeFormatter.PCHLDNFGDMC, using the parameter type at the same
	/// index. parameterTypes must have at least args.Length entries.
	/// </summary>
	private static object[] ConvertArguments(Type[] parameterTypes, string[] args)
	{
		object[] objs = new object[args.Length];
		for (int a = 0; a < objs.Length; a++)
		{
			objs[a] = TypeFormatter.PCHLDNFGDMC(parameterTypes[a], args[a]);
		}
		return objs;
	}

	/// <summary>
	/// Returns commands whose name starts with the query, or contains it when fuzzy is set. With
	/// includeOverloads off, each name appears once, represented by whichever overload the table
	/// yields first.
	/// </summary>
	public static CommandMethod[] Search(string query, bool fuzzy = false, bool caseSensitive = true, bool includeOverloads = true)
	{
		var foundNames = includeOverloads ? null : new HashSet<string>();
		var foundCommands = new List<CommandMethod>();
		Func<string, string, bool> isMatch = (searchText, commandName) =>
		{
			if (!caseSensitive)
			{
				searchText = searchText.ToLower();
				commandName = commandName.ToLower();
			}

			// A query longer than the name can never match, so it is rejected early.
			if (commandName.Length < searchText.Length) return false;
			if (fuzzy) return commandName.Contains(searchText);
			return commandName.StartsWith(searchText, StringComparison.CurrentCulture);
		};

		// Reload holds this lock while it fills the table, so a search waits for a reload on
		// another thread.
		lock (commandTable)
		{
			foreach (var method in commandTable.Values)
			{
				if (!includeOverloads && foundNames.Contains(method.Name)) continue;
				if (isMatch(query, method.Name))
				{
					if (!includeOverloads) foundNames.Add(method.Name);
					foundCommands.Add(method);
				}
			}
		}

		// Each later orderby sorts again, and the sort is stable, so the final order is by name
		// length, then name, then parameter count.
		var byParameterCount = from command in foundCommands orderby command.RequiredParameterCount select command;
		var byParameterCountThenName = from command in byParameterCount orderby command.Name select command;
		var overloadOrder = from command in byParameterCountThenName orderby command.Name.Length select command;
		// Without overloads, only name length and then name set the order.
		var byName = from command in foundCommands orderby command.Name select command;
		var nameOrder = from command in byName orderby command.Name.Length select command;

		IOrderedEnumerable<CommandMethod> results = includeOverloads ? overloadOrder : nameOrder;
		// Fuzzy results are re-sorted last by where the query occurs in the name. For the query
		// 'command', 'command-count' (index 0) comes before 'all-commands' (index 4), and ties
		// keep the earlier order.
		if (fuzzy)
		{
			if (caseSensitive) results = results.OrderBy(command => command.Name.IndexOf(query));
			else results = results.OrderBy(command => command.Name.IndexOf(query, StringComparison.CurrentCultureIgnoreCase));
		}

		return results.ToArray();
	}

	/// <summary>
	/// Parameter types accepted by exact match. Arrays of these pass through IsSupportedType's
	/// element check.
	/// </summary>
	private static readonly HashSet<Type> supportedTypes = new HashSet<Type>
	{
		typeof(int), typeof(float), typeof(decimal), typeof(double), typeof(string), typeof(bool),
		typeof(byte), typeof(sbyte), typeof(uint), typeof(short), typeof(ushort), typeof(long),
		typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion), typeof(Color),
		typeof(Type), typeof(ulong), typeof(char), typeof(GameObject)
	};

	/// <summary>
	/// Matched by assignability, so subclasses of Component and any enum or array type qualify.
	/// </summary>
	private static readonly HashSet<Type> supportedBaseTypes = new HashSet<Type> { typeof(Component), typeof(Enum), typeof(Array) };

	/// <summary>
	/// Open generic definitions, compared through TypeUtility.OCFONDOPGDP rather than by exact
	/// type.
	/// </summary>
	private static readonly HashSet<Type> supportedGenericTypes = new HashSet<Type>
	{
		typeof(List<>), typeof(Stack<>), typeof(Queue<>)
	};
}
