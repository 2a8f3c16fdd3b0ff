/*
 * Narrows a LogicalCBase model to the constants, typedefs, extern variables, getter/setter pairs,
 * returner prototypes and services that glob patterns pick, and reports what was dropped. Each
 * glob is lowercased and either starts with a category key such as ".vars:foo*,bar" or is a bare
 * pattern tried against every category. Patterns are matched against entity names through the
 * shared static Globber and mapped back to entities by name. ApplyIgnoreFilter removes matches,
 * then drops variables and functions that use an ignored typedef; ApplyOnlyFilter keeps matches
 * and reports the rest. Both passes end by rebuilding the model's derived function lists, and
 * ApplyAllFilters holds that rebuild back with a lock flag until both passes have run.
 */
using BelreNor.Code.Types;
using BelreNor.Parsers;
using System.Linq;
using System;
using System.Collections.Generic;

namespace BelreNor.Code.Transoformations{
    public class LogicalCFilter : ILogicalCFilter{
        /// <summary>
        /// Shared by every instance and called by all pattern matching here, so it has to be
        /// assigned before any filter runs; each call passes the candidate name list and one
        /// pattern and gets back the matching names.
        /// </summary>
        public static IFileGlobber Globber { get; set; }
        /// <summary>
        /// The category keys a glob may start with; the key parsers below compare against their own
        /// copies of these literals, so a new category has to be added in both places.
        /// </summary>
        public string[] Classes { get; } = new string[]{".typedefs", ".vars", ".constants", ".functions", ".services"
            , ".returners", ".getter_setters"};
        /// <summary>
        /// While true, update_all_funcs_references does nothing, so ApplyAllFilters can run both
        /// passes and rebuild the function lists only once at the end.
        /// </summary>
        bool _func_references_locked;


        
//Constructors
        public LogicalCFilter(){
            _func_references_locked = false;
        }
//Filters
        public List<CEntityBase> ApplyAllFilters<T>(LogicalCBase<T> logical_code, string[] ignore_globs, string[] only_globs)
            where T:Function{
            // Runs the ignore pass before the only pass, so an only pattern cannot bring back
            // anything an ignore pattern removed. A null glob array skips that pass; an empty
            // ignore array makes ApplyIgnoreFilter return at once.
            if(logical_code == null)
                throw new ArgumentNullException(nameof(logical_code));

            // Stops each pass from rebuilding GetterSetterFunctions and AllFunctions on its own;
            // the single rebuild happens below after unlocking.
            _func_references_locked = true;
            // Joins the entities dropped by the ignore pass with those dropped by the only pass,
            // in that order.
            var ret = new List<CEntityBase>();
            try{
                if(ignore_globs != null)
                    ret.AddRange( ApplyIgnoreFilter(logical_code, ignore_globs) );
                if(only_globs != null)
                    ret.AddRange( ApplyOnlyFilter(logical_code, only_globs) );

                // Must be cleared before the call below, or the rebuild would be skipped and the
                // function lists would still describe the unfiltered model.
                _func_references_locked = false;
                update_all_funcs_references(logical_code);
            }
            catch(Exception e){
                // Resetting the flag on failure keeps later calls on this instance from having
                // their reference updates skipped.
                _func_references_locked = false;
                throw e;
            }

            return ret;
        }
        /// <summary>
        /// Keeps only entities that some glob selects and returns every original entity that was
        /// not kept. Selections from several globs add up, and a bare key such as ".vars" selects
        /// the whole category.
        /// </summary>
        public List<CEntityBase> ApplyOnlyFilter<FunctionT>(LogicalCBase<FunctionT> logical_code, string[] globs)
            where FunctionT : Function{

            var ret_ents = new List<CEntityBase>();
            // Each flag records that a bare key already selected a whole category, so a later glob
            // with no key skips that category rather than matching it again; keyed globs ignore
            // the flags.
            bool all_consts = false, all_vars = false, all_pairs = false, all_services = false,
                all_returners = false, all_typedefs = false;
            var consts = new List<MacroConstant>();
            var vars = new List<Variable>();
            var pairs = new List<GetterSetterPair>();
            var services = new List<FunctionT>();
            var returners = new List<ReturnerFunctionPrototype>();
            var typedefs = new List<Typedef>();
            // Name lists are built once from the unfiltered collections; each filter call matches
            // one pattern against one of these lists and maps the matching names back to entities.
            var types_name_list = Helpers.CreateListofNames(logical_code.DeclaredTypes).ToArray();
            var consts_name_list = Helpers.CreateListofNames(logical_code.DeclaredConstants).ToArray();
            var vars_name_list = Helpers.CreateListofNames(logical_code.ExternedVariables).ToArray();
            // Each pair contributes three names, so a pattern can reach a pair through its own
            // name or through its getter or setter function name.
            var pairs_name_list = create_getter_setter_name_list(logical_code.GetterSetterPairs).ToArray();
            var services_name_list = Helpers.CreateListofNames(logical_code.Services).ToArray();
            var returners_name_list = Helpers.CreateListofNames(logical_code.ReturningFunctions).ToArray();
            
            foreach(var str in globs){
                // Lowercasing lets keys match in any case; the pattern part is lowercased as well
                // before it reaches the Globber.
                var glob = str.ToLower();
                List<string> sub_values;
                // Keys are tested in a fixed order and the first one that prefixes the glob wins.
                // For example ".vars:a*,b" yields sub-patterns "a*" and "b", each matched only
                // against variable names.
                if(is_constant_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        all_consts = true;
                        consts.AddRange(logical_code.DeclaredConstants);
                    }
                    else{
                        foreach(var sv in sub_values)
                            consts.AddRange(filter_entity_only(logical_code.DeclaredConstants, consts_name_list, sv)
                                .Cast<MacroConstant>().ToList());
                    }
                }
                else if(is_typedefs_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        all_typedefs = true;
                        typedefs.AddRange(logical_code.DeclaredTypes);
                    }
                    else{
                        foreach(var sv in sub_values)
                            typedefs.AddRange(filter_entity_only(logical_code.DeclaredTypes, types_name_list, sv)
                                .Cast<Typedef>().ToList());
                    }
                }
                else if(is_variable_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        all_vars = true;
                        vars.AddRange(logical_code.ExternedVariables);
                    }
                    else{
                        foreach(var sv in sub_values)
                            vars.AddRange(filter_entity_only(logical_code.ExternedVariables, vars_name_list, sv)
                                .Cast<Variable>().ToList());
                    }
                }
                else if(is_getter_setter_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        all_pairs = true;
                        pairs.AddRange(logical_code.GetterSetterPairs);
                    }
                    else{
                        foreach(var sv in sub_values)
                            pairs.AddRange(filter_pairs_only(logical_code.GetterSetterPairs, pairs_name_list, sv));
                    }
                }
                else if(is_returners_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        all_returners = true;
                        returners.AddRange(logical_code.ReturningFunctions);
                    }
                    else{
                        foreach(var sv in sub_values)
                            returners.AddRange(filter_entity_only(logical_code.ReturningFunctions, returners_name_list, sv)
                                .Cast<ReturnerFunctionPrototype>().ToList());
                    }
                }
                else if(is_services_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        all_services = true;
                        services.AddRange(logical_code.Services);
                    }
                    else{
                        foreach(var sv in sub_values)
                            services.AddRange(filter_entity_only(logical_code.Services, services_name_list, sv)
                                .Cast<FunctionT>().ToList());
                    }
                }
                else if(is_functions_key(glob, out sub_values)){
                    // The functions key spans three categories at once (pairs, returners and
                    // services) and leaves typedefs, constants and variables alone.
                    if(sub_values.Count == 0){
                        all_pairs = true;
                        pairs.AddRange(logical_code.GetterSetterPairs);
                        all_returners = true;
                        returners.AddRange(logical_code.ReturningFunctions);
                        all_services = true;
                        services.AddRange(logical_code.Services);
                    }
                    else{
                        // Each sub-pattern is tried in all three function categories, so
                        // ".functions:init*" keeps matching pairs, returners and services alike.
                        foreach(var sv in sub_values){
                            pairs.AddRange(filter_pairs_only(logical_code.GetterSetterPairs, pairs_name_list, sv));
                        
                            returners.AddRange(filter_entity_only(logical_code.ReturningFunctions, returners_name_list, sv)
                                .Cast<ReturnerFunctionPrototype>().ToList());
                        
                            services.AddRange(filter_entity_only(logical_code.Services, services_name_list, sv)
                                .Cast<FunctionT>().ToList());
                        }
                    }
                }
                else{//else default to *
                    // A glob with no recognised key is applied to every category that an earlier
                    // bare key has not already selected in full.
                    if(!all_consts)
                        consts.AddRange(filter_entity_only(logical_code.DeclaredConstants, consts_name_list, glob)
                            .Cast<MacroConstant>().ToList());
                    if(!all_typedefs)
                        typedefs.AddRange(filter_entity_only(logical_code.DeclaredTypes, types_name_list, glob)
                            .Cast<Typedef>().ToList());
                    if(!all_vars)
                        vars.AddRange(filter_entity_only(logical_code.ExternedVariables, vars_name_list, glob)
                            .Cast<Variable>().ToList());
                    if(!all_pairs)
                        pairs.AddRange(filter_pairs_only(logical_code.GetterSetterPairs, pairs_name_list, glob));
                    if(!all_returners)
                        returners.AddRange(filter_entity_only(logical_code.ReturningFunctions, returners_name_list, glob)
                            .Cast<ReturnerFunctionPrototype>().ToList());
                    if(!all_services)
                        services.AddRange(filter_entity_only(logical_code.Services, services_name_list, glob)
                            .Cast<FunctionT>().ToList());
                }
            }

            // The filter helpers yield null when a matched name has no entity with that exact
            // name, or no pair that accepts it, so nulls are dropped before comparing and storing.
            consts.RemoveAll(c => c == null);
            vars.RemoveAll(v => v == null);
            pairs.RemoveAll(p => p == null);
            services.RemoveAll(s => s == null);
            returners.RemoveAll(r => r == null);
            typedefs.RemoveAll(t => t == null);

            // Has to run while the model still holds the original collections: each original whose
            // name is not among the kept ones is reported. With constants a and b and glob
            // ".constants:a", if the Globber matches only a, b is returned.
            get_a_list_of_missing_entities(logical_code.DeclaredConstants, consts, ref ret_ents);
            get_a_list_of_missing_entities(logical_code.ExternedVariables, vars, ref ret_ents);
            get_a_list_of_missing_entities(logical_code.Services, services, ref ret_ents);
            get_a_list_of_missing_entities(logical_code.ReturningFunctions, returners, ref ret_ents);
            get_a_list_of_missing_entities(logical_code.DeclaredTypes, typedefs, ref ret_ents);
            // Dropped pairs are reported as their getter and setter functions, not as the pair
            // object.
            get_a_list_of_missing_pair_entities(logical_code.GetterSetterPairs, pairs, ref ret_ents);
            
            // Distinct removes entities picked by more than one glob, by each type's own equality,
            // before the results replace the model's collections.
            logical_code.DeclaredConstants = consts.Distinct().ToList();
            logical_code.ExternedVariables = vars.Distinct().ToList();
            logical_code.GetterSetterPairs = pairs.Distinct().ToList();
            logical_code.Services = services.Distinct().ToList();
            logical_code.ReturningFunctions = returners.Distinct().ToList();
            logical_code.DeclaredTypes = typedefs.Distinct().ToList();
            // Rebuilds the derived function lists unless ApplyAllFilters holds the lock.
            update_all_funcs_references(logical_code);
            return ret_ents;
        }
        /// <summary>
        /// Emits pair name, getter name and setter name for each pair, in that order; reading
        /// Getter.Function and Setter.Function requires every pair to have both.
        /// </summary>
        static List<string> create_getter_setter_name_list(IEnumerable<GetterSetterPair> pairs){
            var list = new List<string>();
            foreach(var pair in pairs){
                list.Add(pair.Name);
                list.Add(pair.Getter.Function.Name);
                list.Add(pair.Setter.Function.Name);
            }
            return list;
        }
        /// <summary>
        /// Resolves the names matching one pattern and maps each to the first entity with exactly
        /// that name; a name without such an entity adds a null entry, which the caller removes.
        /// </summary>
        static List<CEntityBase> filter_entity_only(IEnumerable<CEntityBase> entities, string[] entities_name_list, string glob){
            var ret = new List<CEntityBase>();
            var vars = Globber.ResolveFiles(entities_name_list, glob, string.Empty, false);
            foreach(var v in vars)
                ret.Add(find_entitiy(entities, v));
            return ret;
        }
        /// <summary>
        /// Maps matching names back to pairs through NameMatches and adds each pair at most once
        /// per call, even when its pair name and function names all match; unmatched names add a
        /// single null.
        /// </summary>
        static List<GetterSetterPair> filter_pairs_only(IEnumerable<GetterSetterPair> pairs, string[] pairs_name_list, string glob){
            var ret = new List<GetterSetterPair>();
            var names = Globber.ResolveFiles(pairs_name_list, glob, string.Empty, false);
            foreach(var name in names){
                var found_pair = find_getter_setter(pairs, name);
                if(!ret.Contains( found_pair ))
                    ret.Add( found_pair );
            }
            return ret;
        }
        /// <summary>
        /// Compares by name only, so an original counts as kept when any kept entity shares its
        /// name; missing ones are appended to the caller's list.
        /// </summary>
        static void get_a_list_of_missing_entities(IEnumerable<CEntityBase> base_entities, IEnumerable<CEntityBase> new_entities,
                ref List<CEntityBase> entities_ignored){
            foreach(var entity in base_entities)
                if(find_entitiy(new_entities, entity.Name) == null)
                    entities_ignored.Add( entity );
        }
        /// <summary>
        /// Looks each original pair up by its pair name among the kept pairs; for a missing pair,
        /// both its getter and setter functions are appended.
        /// </summary>
        static void get_a_list_of_missing_pair_entities(IEnumerable<GetterSetterPair> base_entities, IEnumerable<GetterSetterPair> new_entities,
                ref List<CEntityBase> entities_ignored){
            foreach(var entity in base_entities)
                if(find_getter_setter(new_entities, entity.Name) == null){
                    entities_ignored.Add( entity.Getter.Function );
                    entities_ignored.Add( entity.Setter.Function );
                }
        }
        /// <summary>
        /// Linear search with exact, case-sensitive string equality; returns the first match or
        /// null.
        /// </summary>
        static CEntityBase find_entitiy(IEnumerable<CEntityBase> entities, string name){
            foreach(var s in entities)
                if(s.Name == name)
                    return s;
            return null;
        }
        /// <summary>
        /// Returns the first pair whose NameMatches accepts the name, or null when none does.
        /// </summary>
        static GetterSetterPair find_getter_setter(IEnumerable<GetterSetterPair> pairs, string name){
            foreach(var p in pairs)
                if(p.NameMatches(name, true))
                    return p;
            return null;
        }

        /// <summary>
        /// Rebuilds the derived lists from the current collections. GetterSetterFunctions gets
        /// getter then setter for each pair; AllFunctions gets services, then each returner
        /// converted by ToFunctionRef, then those getter/setter functions.
        /// </summary>
        void update_all_funcs_references<FunctionT>(LogicalCBase<FunctionT> logical_code)
            where FunctionT : Function{
            
            if(!_func_references_locked){
                var getter_setter_funcs = new List<FunctionT>();
                foreach(var p in logical_code.GetterSetterPairs){
                    // The cast throws if a pair's getter or setter function is not of the model's
                    // function type.
                    getter_setter_funcs.Add( (FunctionT)p.Getter.Function );
                    getter_setter_funcs.Add( (FunctionT)p.Setter.Function );
                }
                logical_code.GetterSetterFunctions = getter_setter_funcs;

                var all_functions = new List<Function>();
                all_functions.AddRange(logical_code.Services);
                foreach(var s in logical_code.ReturningFunctions)
                    all_functions.Add(s.ToFunctionRef());
                all_functions.AddRange(logical_code.GetterSetterFunctions);
            
                // AllFunctions is emptied and refilled in place rather than replaced, so code
                // holding a reference to that list sees the new contents.
                logical_code.AllFunctions.RemoveAll(f=> true);
                foreach(var f in all_functions)
                    logical_code.AllFunctions.Add(f);
            }
        }


        /// <summary>
        /// Removes every entity any glob matches and returns the removed ones. Entities dropped
        /// only because they use an ignored typedef are not in the returned list. An empty array
        /// returns an empty list and leaves the model and its function lists untouched.
        /// </summary>
        public List<CEntityBase> ApplyIgnoreFilter<FunctionT>(LogicalCBase<FunctionT> logical_code, string[] globs)
            where FunctionT: Function{
            if(globs.Length == 0)
                return new List<CEntityBase>();
            // Working copies start full and shrink glob by glob, so each glob only sees what
            // earlier ones left, while the name lists always come from the unfiltered model.
            var consts = new List<MacroConstant>(logical_code.DeclaredConstants);
            var vars = new List<Variable>(logical_code.ExternedVariables);
            var pairs = new List<GetterSetterPair>(logical_code.GetterSetterPairs);
            var services = new List<FunctionT>(logical_code.Services);
            var returners = new List<ReturnerFunctionPrototype>(logical_code.ReturningFunctions);
            var typedefs = new List<Typedef>(logical_code.DeclaredTypes);
            
            var types_name_list = Helpers.CreateListofNames(logical_code.DeclaredTypes).ToArray();
            var consts_name_list = Helpers.CreateListofNames(logical_code.DeclaredConstants).ToArray();
            var vars_name_list = Helpers.CreateListofNames(logical_code.ExternedVariables).ToArray();
            var pairs_name_list = create_getter_setter_name_list(logical_code.GetterSetterPairs).ToArray();
            var services_name_list = Helpers.CreateListofNames(logical_code.Services).ToArray();
            var returners_name_list = Helpers.CreateListofNames(logical_code.ReturningFunctions).ToArray();
            // Names of ignored typedefs, collected so the dependency pass below can drop what uses
            // them.
            var ignored_types = new List<string>();
            var ignored_entities = new List<CEntityBase>();
            foreach(var str in globs){
                var glob = str.ToLower();
                List<string> sub_values;
                if(is_constant_key(glob, out sub_values)){
                    // A bare key ignores the whole category: every original constant is reported
                    // and the working list is emptied.
                    if(sub_values.Count == 0){
                        ignored_entities.AddRange(logical_code.DeclaredConstants);
                        consts = new List<MacroConstant>();
                    }
                    else{
                        foreach(var sv in sub_values){
                            List<CEntityBase> ignored;
                            // Each sub-pattern filters the output of the one before it, and what
                            // it removes is added to the report.
                            consts = filter_entity_ignore(consts, consts_name_list, sv, out ignored)
                                .Cast<MacroConstant>().ToList();
                            ignored_entities.AddRange(ignored);
                        }
                    }
                }
                else if(is_variable_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        ignored_entities.AddRange(logical_code.ExternedVariables);
                        vars = new List<Variable>();
                    }
                    else{
                        foreach(var sv in sub_values){
                            List<CEntityBase> ignored;
                            vars = filter_entity_ignore(vars, vars_name_list, sv, out ignored)
                                .Cast<Variable>().ToList();
                            ignored_entities.AddRange(ignored);
                        }
                    }
                }
                else if(is_getter_setter_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        // Ignored pairs are reported as their getter and setter functions, not as
                        // pairs.
                        get_list_of_functions_from_pairs(logical_code.GetterSetterPairs, ref ignored_entities);
                        pairs = new List<GetterSetterPair>();
                    }
                    else{
                        foreach(var sv in sub_values){
                            List<GetterSetterPair> ignored;
                            pairs = filter_pairs_ignore(pairs, pairs_name_list, sv, out ignored);
                            get_list_of_functions_from_pairs(ignored, ref ignored_entities);
                        }
                    }
                }
                else if(is_returners_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        ignored_entities.AddRange(logical_code.ReturningFunctions);
                        returners = new List<ReturnerFunctionPrototype>();
                    }
                    else{
                        foreach(var sv in sub_values){
                            List<CEntityBase> ignored;
                            returners = filter_entity_ignore(returners, returners_name_list, sv, out ignored)
                                .Cast<ReturnerFunctionPrototype>().ToList();
                            ignored_entities.AddRange(ignored);
                        }
                    }
                }
                else if(is_services_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        ignored_entities.AddRange(logical_code.Services);
                        services = new List<FunctionT>();
                    }
                    else{
                        foreach(var sv in sub_values){
                            List<CEntityBase> ignored;
                            services = filter_entity_ignore(services, services_name_list, sv, out ignored)
                                .Cast<FunctionT>().ToList();
                            ignored_entities.AddRange(ignored);
                        }
                    }
                }
                else if(is_functions_key(glob, out sub_values)){
                    // The bare functions key empties pairs, returners and services together and
                    // reports all of their functions.
                    if(sub_values.Count == 0){
                        ignored_entities.AddRange(logical_code.ReturningFunctions);
                        ignored_entities.AddRange(logical_code.Services);
                        get_list_of_functions_from_pairs(logical_code.GetterSetterPairs, ref ignored_entities);
                        pairs = new List<GetterSetterPair>();
                        returners = new List<ReturnerFunctionPrototype>();
                        services = new List<FunctionT>();
                    }
                    else{
                        foreach(var sv in sub_values){
                            List<GetterSetterPair> ignored_pairs;
                            pairs = filter_pairs_ignore(pairs, pairs_name_list, sv, out ignored_pairs);
                            get_list_of_functions_from_pairs(ignored_pairs, ref ignored_entities);

                            List<CEntityBase> ignored_returners;
                            returners = filter_entity_ignore(returners, returners_name_list, sv, out ignored_returners)
                                .Cast<ReturnerFunctionPrototype>().ToList();
                            ignored_entities.AddRange(ignored_returners);

                            List<CEntityBase> ignored_services;
                            services = filter_entity_ignore(services, services_name_list, sv, out ignored_services)
                                .Cast<FunctionT>().ToList();
                            ignored_entities.AddRange(ignored_services);
                        }
                    }
                }
                else if(is_typedefs_key(glob, out sub_values)){
                    if(sub_values.Count == 0){
                        // Ignoring every typedef records every typedef name, so the dependency
                        // pass then drops each variable and function that uses any of them.
                        ignored_types.AddRange(types_name_list);
                        ignored_entities.AddRange(typedefs);
                        typedefs = new List<Typedef>();
                    }
                    else{
                        foreach(var sv in sub_values){
                            List<CEntityBase> ignored;
                            typedefs = filter_entity_ignore(typedefs, types_name_list, sv, out ignored)
                                .Cast<Typedef>().ToList();
                            ignored_types.AddRange(Helpers.CreateListofNames(ignored));
                            ignored_entities.AddRange(ignored);
                        }
                    }
                }
                else{
                    // A glob with no recognised key is applied to all six categories, typedefs
                    // included, so a bare pattern can also trigger the dependency pass.
                    List<CEntityBase> ig_consts;
                    consts = filter_entity_ignore(consts, consts_name_list, glob, out ig_consts)
                        .Cast<MacroConstant>().ToList();
                    ignored_entities.AddRange(ig_consts);

                    List<CEntityBase> ig_vars;
                    vars = filter_entity_ignore(vars, vars_name_list, glob, out ig_vars)
                        .Cast<Variable>().ToList();
                    ignored_entities.AddRange(ig_vars);

                    List<GetterSetterPair> ignored_pairs;
                    pairs = filter_pairs_ignore(pairs, pairs_name_list, glob, out ignored_pairs);
                    get_list_of_functions_from_pairs(ignored_pairs, ref ignored_entities);

                    List<CEntityBase> ignored_returners;
                    returners = filter_entity_ignore(returners, returners_name_list, glob, out ignored_returners)
                        .Cast<ReturnerFunctionPrototype>().ToList();
                    ignored_entities.AddRange(ignored_returners);

                    List<CEntityBase> ignored_services;
                    services = filter_entity_ignore(services, services_name_list, glob, out ignored_services)
                        .Cast<FunctionT>().ToList();
                    ignored_entities.AddRange(ignored_services);

                    List<CEntityBase> ignored;
                    typedefs = filter_entity_ignore(typedefs, types_name_list, glob, out ignored)
                        .Cast<Typedef>().ToList();
                    ignored_types.AddRange(Helpers.CreateListofNames(ignored));
                    ignored_entities.AddRange(ignored);
                }
            }
            
            // The collections are stored before the dependency pass because those filters read and
            // replace the model's own lists.
            logical_code.DeclaredConstants = consts;
            logical_code.DeclaredTypes = typedefs;
            logical_code.ExternedVariables = vars;
            logical_code.GetterSetterPairs = pairs;
            logical_code.Services = services;
            logical_code.ReturningFunctions = returners;

            // If ".typedefs:handle_t" matches a typedef of that name, this also drops every extern
            // variable of type handle_t and every pair, service or returner whose types include
            // it.
            if(ignored_types.Count > 0){
                filter_variables_by_type(logical_code, ignored_types);
                filter_getter_setters_by_type(logical_code, ignored_types);
                filter_services_by_type(logical_code, ignored_types);
                filter_returners_by_type(logical_code, ignored_types);
            }
            // Rebuilds the derived function lists unless ApplyAllFilters holds the lock.
            update_all_funcs_references(logical_code);
            return ignored_entities;
        }
        /// <summary>
        /// Appends the getter function, then the setter function, of each pair to the given list.
        /// </summary>
        void get_list_of_functions_from_pairs(IEnumerable<GetterSetterPair> pairs,
                ref List<CEntityBase> entities){
            foreach(var p in pairs){
                entities.Add( p.Getter.Function );
                entities.Add( p.Setter.Function );
            }
        }
        /// <summary>
        /// Splits entities into kept and ignored by whether their name is among the names the
        /// pattern matches; both lists keep the input order.
        /// </summary>
        static List<CEntityBase> filter_entity_ignore(IEnumerable<CEntityBase> entities, string[] entities_name_list,
                string glob, out List<CEntityBase> ignored_entities){
            var ret = new List<CEntityBase>();
            ignored_entities = new List<CEntityBase>();
            var names = new List<string>();
            names.AddRange( Globber.ResolveFiles(entities_name_list, glob, string.Empty, false) );
            foreach(var e in entities){
                if(!names.Contains(e.Name))
                    ret.Add(e);
                else
                    ignored_entities.Add(e);
            }
            return ret;
        }
        /// <summary>
        /// A pair is ignored when NameMatches accepts any of the matched names, which include names
        /// taken from getter and setter functions.
        /// </summary>
        static List<GetterSetterPair> filter_pairs_ignore(IEnumerable<GetterSetterPair> pairs, string[] pairs_name_list,
                string glob, out List<GetterSetterPair> pairs_ignored){
            var ret = new List<GetterSetterPair>();
            var names = new List<string>();
            names.AddRange( Globber.ResolveFiles(pairs_name_list, glob, string.Empty, false) );
            pairs_ignored = new List<GetterSetterPair>();
            foreach(var p in pairs){
                bool name_matches = false;
                foreach(var n in names)
                    if(p.NameMatches(n, true)){
                        name_matches = true;
                        break;
                    }
                if(!name_matches)
                    ret.Add(p);
                else
                    pairs_ignored.Add(p);
            }
            return ret;
        }

//Key Parsers
        static bool is_typedefs_key(string value, out List<string> values){
            // Each wrapper fixes one category key; keys are compared against the already
            // lowercased glob, so they must stay lowercase.
            return is_a_key(".typedefs", value, out values);
        }
        static bool is_functions_key(string value, out List<string> values){
            return is_a_key(".functions", value, out values);
        }
        static bool is_services_key(string value, out List<string> values){
            return is_a_key(".services", value, out values);
        }
        static bool is_returners_key(string value, out List<string> values){
            return is_a_key(".returners", value, out values);
        }
        static bool is_getter_setter_key(string value, out List<string> values){
            return is_a_key(".getter_setters", value, out values);
        }
        static bool is_variable_key(string value, out List<string> values){
            return is_a_key(".vars", value, out values);
        }
        static bool is_constant_key(string value, out List<string> values){
            return is_a_key(".constants", value, out values);
        }
        /// <summary>
        /// True when the glob starts with the key; sub_values then gets the comma-separated
        /// patterns after the first colon. ".vars: foo* ,bar" gives "foo*" and "bar". ".vars",
        /// ".vars:" and ".varsabc" all give an empty list, which callers take as the whole
        /// category.
        /// </summary>
        static bool is_a_key(string key, string value, out List<string> sub_values){
            sub_values = new List<string>();
            if(value.StartsWith(key)){
                int start = value.IndexOf(':');
                // A matching glob starts with the key's dot, so a colon is never at index 0; this
                // only rules out a glob without a colon.
                if(start > 0){
                    // Further colons become spaces. Doubled or trailing commas yield no entry, but
                    // a piece of only spaces survives as an empty pattern after Trim.
                    var values_string = value.Substring(start+1).Replace(":", " ").Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                    foreach(var v in values_string)
                        sub_values.Add(v.Trim());
                }
                return true;
            }
            return false;
        }


//Dependency Fixer
        public static void filter_variables_by_type<T>(LogicalCBase<T> logical_code, List<string> types_ignored)
            where T:Function{
            // Keeps variables whose Type is not an ignored typedef name, using exact whole-string
            // equality, so a Type such as "x *" is not equal to an ignored "x".
            var vars = new List<Variable>();
            foreach(var v in logical_code.ExternedVariables)
                if(!types_ignored.Contains(v.Type))
                    vars.Add(v);
            // The property is replaced only when something was removed, so an unchanged category
            // keeps its existing list instance.
            if(logical_code.ExternedVariables.Count != vars.Count)
                logical_code.ExternedVariables = vars;
        }
        public static void filter_getter_setters_by_type<T>(LogicalCBase<T> logical_code, List<string> types_ignored)
            where T:Function{
            var pairs = new List<GetterSetterPair>();
            foreach(var p in logical_code.GetterSetterPairs){
                // A pair is dropped when any ignored type name is among its ParamTypes; the inner
                // loop stops at the first hit.
                var func_types = p.ParamTypes;
                bool found = false;
                foreach(var t in types_ignored){
                    found = func_types.Contains(t);
                    if(found)
                        break;
                }
                if(!found)
                    pairs.Add(p);
            }
            if(logical_code.GetterSetterPairs.Count != pairs.Count)
                logical_code.GetterSetterPairs = pairs;
        }
        public static void filter_services_by_type<T>(LogicalCBase<T> logical_code, List<string> types_ignored)
            where T:Function{
            var services = new List<T>();
            foreach(var s in logical_code.Services){
                // Same rule as for pairs: a service whose ParamTypes contain any ignored type name
                // is dropped.
                var func_types = s.ParamTypes;
                bool found = false;
                foreach(var t in types_ignored){
                    found = func_types.Contains(t);
                    if(found)
                        break;
                }
                if(!found)
                    services.Add(s);
            }
            if(logical_code.Services.Count != services.Count)
                logical_code.Services = services;
        }
        public static void filter_returners_by_type<T>(LogicalCBase<T> logical_code, List<string> types_ignored)
            where T:Function{
            var returners = new List<ReturnerFunctionPrototype>();
            foreach(var r in logical_code.ReturningFunctions){
                // Returners are checked against their Types rather than ParamTypes, with the same
                // first-hit rule.
                var func_types = r.Types;
                bool found = false;
                foreach(var t in types_ignored){
                    found = func_types.Contains(t);
                    if(found)
                        break;
                }
                if(!found)
                    returners.Add(r);
            }
            if(logical_code.ReturningFunctions.Count != returners.Count)
                logical_code.ReturningFunctions = returners;
        }
    }
}
