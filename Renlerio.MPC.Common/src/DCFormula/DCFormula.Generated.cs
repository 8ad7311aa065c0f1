/*
 * One number per rule of a formula grammar, from 1 to 48. The order goes from the outermost
 * expression through the relational, concatenation, additive, multiplicative and exponent levels,
 * down to parenthesized, unary and leaf values. After these come function calls, literals,
 * identifiers and property references, and S and B close the list. No member is zero, so
 * default(EDCFormula) matches no rule.
 */
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace DCFormula
{
    internal enum EDCFormula
    {
        outer_expr = 1,
        expr = 2,
        relational_expr = 3,
        rel_op = 4,
        rel_operand = 5,
        concatenation_expr = 6,
        concat_op = 7,
        concat_operand = 8,
        additive_expr = 9,
        add_op = 10,
        term = 11,
        multiplicative_expr = 12,
        mul_op = 13,
        factor1 = 14,
        exponent_expr = 15,
        exp_op = 16,
        factor2 = 17,
        contained_value = 18,
        parenthesized_expr = 19,
        unary_expr = 20,
        unary_op = 21,
        leaf_value = 22,
        function_call = 23,
        function_name = 24,
        arg_list = 25,
        arg = 26,
        empty_arg = 27,
        literal = 28,
        boolean_literal = 29,
        string_literal = 30,
        string_literal_chars = 31,
        string_literal_char = 32,
        single_string_literal_char = 33,
        quote_escape_sequence = 34,
        integer_literal = 35,
        floating_literal = 36,
        fraction = 37,
        exponent_part = 38,
        decimal_digits = 39,
        decimal_digit = 40,
        identifier = 41,
        property_ref = 42,
        catid = 43,
        propid = 44,
        dc_id = 45,
        dc_id_withhyphen = 46,
        S = 47,
        B = 48
    }
}
